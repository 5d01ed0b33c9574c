using Prism.Modularity;

namespace Cydevex.JukeDoX4;

/// <summary>
/// アプリケーションが読み込むモジュールの一覧を表します。
/// </summary>
internal static class Modules
{
    /// <summary>
    /// 読み込むモジュールを登録順に作成します。
    /// </summary>
    public static IModule[] Create() =>
    [
    ];
}
