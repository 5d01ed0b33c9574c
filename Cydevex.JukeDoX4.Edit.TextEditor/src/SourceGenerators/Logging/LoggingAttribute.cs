/*
 * Attribute that only stores two field names, defaulting to `StaticLogger` and `_logger`. It may
 * appear once per class or struct, and derived types do not inherit it.
 */
namespace Cydevex.SourceGenerators.Logging;

/// <summary>
/// 静的ロガーとインスタンスロガーに関する属性
/// </summary>
/// <param name="staticLoggerName">参照する静的ロガーのフィールド名</param>
/// <param name="instanceLoggerName">参照するインスタンスロガーのフィールド名</param>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
internal sealed class LoggingAttribute(string staticLoggerName = "StaticLogger", string instanceLoggerName = "_logger") : Attribute
{
    /// <summary>
    /// Both names are kept exactly as passed, with no check that such fields exist.
    /// </summary>
    public string StaticLoggerName { get; } = staticLoggerName;
    public string InstanceLoggerName { get; } = instanceLoggerName;
}
