/*
 * Attribute for classes and structs, allowed once per type and not inherited, that holds a record
 * type plus settings. These are a property name defaulting to CurrentValue, a member prefix
 * defaulting to Internal, and the flag GenerateRecordProperty, false by default.
 */
using System;

namespace Cydevex.SourceGenerators.Options
{
    /// <summary>
    /// INotifyPropertyChanged の実装を、指定した型のオブジェクトに記録する。
    /// </summary>
    [global::System.AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
    internal sealed class RecordObservableMemberAttribute : global::System.Attribute
    {
        public RecordObservableMemberAttribute(Type recordType, string recordProperty = "CurrentValue", string generateMemberPrefix = "Internal", bool generateRecordProperty = false)
        {
            this.RecordType = recordType;
            this.RecordProperty = recordProperty;
            this.GenerateMemberPrefix = generateMemberPrefix;
            this.GenerateRecordProperty = generateRecordProperty;
        }

        public Type RecordType { get; }

        public string RecordProperty { get; }

        public string GenerateMemberPrefix { get; }

        public bool GenerateRecordProperty { get; }
    }
}
