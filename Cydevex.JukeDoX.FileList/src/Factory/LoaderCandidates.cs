namespace Cydevex.JukeDoX.FileList.Factory;

/// <summary>
/// One document's loader candidates, in the order the loaders were asked.
/// </summary>
public sealed class LoaderCandidates : List<LoaderCandidate>
{
    /// <summary>
    /// 優先度が最も高い候補を取得します。同じ優先度では先に登録された候補を返します。
    /// </summary>
    public LoaderCandidate? GetCandidate() => this.MaxBy(x => x.Priority);
}
