/*
 * Tags one class or struct, not inherited and not repeatable, with a field name, "_d" by default.
 */
namespace Cydevex.SourceGenerators.Disposable;
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
internal sealed class DisposableAttribute : Attribute
{
    public DisposableAttribute(string fieldName = "_d") => FieldName = fieldName;
    public string FieldName { get; }
}
