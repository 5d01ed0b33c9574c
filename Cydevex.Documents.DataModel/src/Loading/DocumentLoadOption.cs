using Cydevex.Extensions.Location;

namespace Cydevex.Documents.DataModel.Loading;

public sealed record DocumentLoadOption
{
    private readonly SpecialPath _tempDir;
    private readonly SpecialPath _modifyingDir;

    /// <summary>
    /// Defaults put both folders under UserLocalApplication, in "loading" and "working". An object
    /// initializer runs after this constructor, so it can replace either default.
    /// </summary>
    public DocumentLoadOption()
    {
        _tempDir = new(SpecialDirectory.UserLocalApplication, "loading");
        _modifyingDir = new(SpecialDirectory.UserLocalApplication, "working");
    }

    /// <summary>
    /// 作業用際テンプディレクトリのパス。このディレクトリ配下はメソッド終了時などの適当なタイミングで削除される。
    /// </summary>
    public SpecialPath TempDirectory { get => _tempDir; init => _tempDir = value; }

    /// <summary>
    /// 作業用中間ファイル作成ディレクトリのパス。このディレクトリ配下はメソッド終了時などの適当なタイミングで削除される。
    /// </summary>
    public SpecialPath ModifyingDirectory { get => _modifyingDir; init => _modifyingDir = value; }
}
