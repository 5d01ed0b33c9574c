namespace Cydevex.SourceGenerators.Logging;

/// <summary>
///     ZLogger を自動生成する Attribute
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
internal sealed class LoggingAttribute : Attribute
{
    /// <summary>
    /// Both names have defaults: "StaticLogger" for the static member and "_logger" for the
    /// instance member.
    /// </summary>
    public LoggingAttribute(string staticLoggerName = "StaticLogger", string instanceLoggerName = "_logger")
    {
        StaticLoggerName = staticLoggerName;
        InstanceLoggerName = instanceLoggerName;
    }

    /// <summary>
    ///     static な Logger のメンバ名
    /// </summary>
    public string StaticLoggerName { get; }

    /// <summary>
    ///     インスタンスに存在する Logger のメンバー名
    /// </summary>
    public string InstanceLoggerName { get; }
}
