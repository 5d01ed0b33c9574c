/*
 * Carries two logger member names for a class or struct, once per type and not inherited.
 */
#nullable enable

using System;

namespace Cydevex.SourceGenerators.Logging;

/// <summary>
/// <see langword="partial"/>型にロガー拡張メソッドを追加します。
/// メソッドシグネチャはロガーインスタンス名で取得した<see cref="Type"/>にて判断されます。
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
sealed class LoggingAttribute(string staticLoggerName = "StaticLogger", string instanceLoggerName = "_logger") : Attribute
{
    /// <summary>
    /// Falls back to "StaticLogger" when the first constructor argument is omitted.
    /// </summary>
    public string StaticLoggerName { get; } = staticLoggerName;

    /// <summary>
    /// Falls back to "_logger"; read-only, like the static name.
    /// </summary>
    public string InstanceLoggerName { get; } = instanceLoggerName;
}
