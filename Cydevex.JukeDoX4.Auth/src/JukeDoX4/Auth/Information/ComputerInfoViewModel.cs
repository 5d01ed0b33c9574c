using Cydevex.Extensions.Logging;
using Cydevex.Extensions.WPF.ViewModels;
using Cydevex.JukeDoX4.Authentication;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;

namespace Cydevex.JukeDoX4.Auth.Information;

/// <summary>
///     コンピューター情報のデータコンテキスト
/// </summary>
[Disposable("_d")]
[Logging("StaticLogger", "_logger")]
public sealed partial class ComputerInfoViewModel : IHeaderItemAware
{
    /// <inheritdoc />
    public string Header { get; } = "コンピューター情報";

    /// <summary>
    ///    新しいインスタンスを生成する
    /// </summary>
    /// <param name="computerIdStore">コンピューターIDを格納するクラス</param>
    public ComputerInfoViewModel(ComputerIdStore computerIdStore)
    {
        // The store is exposed as is. The view shows ComputerId and the cached hardware id in
        // read-only boxes and lets the hardware id be chosen among the candidates.
        ComputerIdStore = computerIdStore;
    }
    
    /// <summary>
    ///     コンピューターIDを格納するクラスを取得する
    /// </summary>
    public ComputerIdStore ComputerIdStore { get; }
}
