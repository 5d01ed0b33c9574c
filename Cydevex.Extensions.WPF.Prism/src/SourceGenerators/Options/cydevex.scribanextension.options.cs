/*
 * Declares an attribute allowed once on a class or struct and not inherited. It names a record
 * type plus three settings: a property name defaulting to "CurrentValue", a prefix defaulting to
 * "Internal", and a flag that stays false unless set.
 */
namespace Cydevex.SourceGenerators.Options
{
    [global::System.AttributeUsage(global::System.AttributeTargets.Class | global::System.AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
    internal sealed class RecordObservableMemberAttribute : global::System.Attribute
    {
        public RecordObservableMemberAttribute(global::System.Type recordType, string recordProperty = "CurrentValue", string generateMemberPrefix = "Internal", bool generateRecordProperty = false)
        {
            RecordType = recordType;
            RecordProperty = recordProperty;
            GenerateMemberPrefix = generateMemberPrefix;
            GenerateRecordProperty = generateRecordProperty;
        }

        public global::System.Type RecordType { get; }

        public string RecordProperty { get; }

        public string GenerateMemberPrefix { get; }

        public bool GenerateRecordProperty { get; }
    }
}
