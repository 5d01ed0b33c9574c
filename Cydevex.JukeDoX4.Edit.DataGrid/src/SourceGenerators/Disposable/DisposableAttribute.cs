/*
 * Marker attribute for a code generator, allowed once on a class or struct and not inherited, that
 * stores only the name of the field the generated code should use.
 */
using System.Diagnostics.CodeAnalysis;

namespace Cydevex.SourceGenerators.Disposable
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
    [SuppressMessage(
        "Microsoft.Design",
        "CA1019:DefineAccessorsForAttributeArguments",
        Justification = "Code generator doesn't need accessors.")]
    internal sealed class DisposableAttribute : Attribute
    {
        /// <summary>
        /// Without an argument the field name is "_d", and the value is stored unchecked.
        /// </summary>
        public DisposableAttribute(string fieldName = "_d")
        {
            FieldName = fieldName;
        }

        public string FieldName { get; }
    }
}
