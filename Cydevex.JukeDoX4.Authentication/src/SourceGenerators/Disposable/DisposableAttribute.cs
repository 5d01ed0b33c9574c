/*
 * Marks a single class or struct, not inherited, carrying a field name that defaults to "_d".
 */
namespace Cydevex.SourceGenerators.Disposable;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
internal sealed class DisposableAttribute(string fieldName = "_d") : Attribute
{
    public string FieldName { get; } = fieldName;
}
