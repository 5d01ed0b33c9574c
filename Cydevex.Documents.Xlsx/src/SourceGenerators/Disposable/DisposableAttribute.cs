/*
 * Single-use, non-inherited class or struct attribute holding a field name, "_d" by default.
 */
namespace Cydevex.SourceGenerators.Disposable;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
internal sealed class DisposableAttribute : Attribute
{
	public DisposableAttribute(string fieldName = "_d")
	{
		FieldName = fieldName;
	}

	public string FieldName { get; }
}
