namespace Cydevex.Documents.DAISY2.NCC;

/// <summary>
/// NCCドキュメントの &lt;head/&gt; に含まれる要素 (title, meta) を表します。
/// </summary>
public interface INccHeadChild;
