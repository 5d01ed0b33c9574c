/*
 * Declares an attribute allowed once on a class or struct and not inherited, carrying a field name
 * that defaults to "_d".
 */
namespace Cydevex.SourceGenerators.Disposable
{
    [global::System.AttributeUsage(global::System.AttributeTargets.Class | global::System.AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
    internal sealed class DisposableAttribute : global::System.Attribute
    {
        public DisposableAttribute(string fieldName = "_d")
        {
            FieldName = fieldName;
        }

        public string FieldName { get; }
    }
}
