namespace Cydevex.Extensions.Modularity;

/// <summary>
/// 静的モジュールを示すインターフェイス
/// </summary>
public interface IStaticModule
{
    /// <summary>
    /// モジュール定義
    /// </summary>
    ModuleDescription ModuleDescription { get; }
}
