/*
 * Declares a marker attribute for a class or struct, usable once per type and not inherited, that
 * carries one field name, "_d" by default.
 */
namespace Cydevex.SourceGenerators.Disposable;

/// <summary>
///     IDisposable を自動作成するための属性
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
internal sealed class DisposableAttribute : Attribute
{
    public DisposableAttribute(string fieldName = "_d")
    {
        FieldName = fieldName;
    }

    /// <summary>
    /// Holds the constructor argument as given, with no check on the value.
    /// </summary>
    public string FieldName { get; }
}
