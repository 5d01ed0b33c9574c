/*
 * Attribute for a code generator, allowed once on a class or struct and not inherited, that names
 * a record type. It also says which property of that record to read, what prefix to put on
 * generated members, and whether the record property itself is generated.
 */
using System.Diagnostics.CodeAnalysis;

namespace Cydevex.SourceGenerators.Options
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
    [SuppressMessage(
        "Microsoft.Design",
        "CA1019:DefineAccessorsForAttributeArguments",
        Justification = "Code generator doesn't need accessors.")]
    internal sealed class RecordObservableMemberAttribute : Attribute
    {
        /// <summary>
        /// Only recordType must be supplied and it is not null-checked. Omitting the rest gives
        /// "CurrentValue", the prefix "Internal", and no generated record property.
        /// </summary>
        public RecordObservableMemberAttribute(
            Type recordType,
            string recordProperty = "CurrentValue",
            string generateMemberPrefix = "Internal",
            bool generateRecordProperty = false)
        {
            RecordType = recordType;
            RecordProperty = recordProperty;
            GenerateMemberPrefix = generateMemberPrefix;
            GenerateRecordProperty = generateRecordProperty;
        }

        public Type RecordType { get; }
        public string RecordProperty { get; }
        public string GenerateMemberPrefix { get; }
        public bool GenerateRecordProperty { get; }
    }
}
