/*
 * Marker attribute for one class or struct, not inherited, that holds a record type and three
 * settings and exposes each of them unchanged as a read-only property.
 */
using System;
using System.CodeDom.Compiler;

namespace Cydevex.SourceGenerators.Options
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
    internal sealed class RecordObservableMemberAttribute : Attribute
    {
        /// <summary>
        /// Only recordType is required; the other three values default to "CurrentValue",
        /// "Internal" and false.
        /// </summary>
        public RecordObservableMemberAttribute(Type recordType, string recordProperty = "CurrentValue", string generateMemberPrefix = "Internal", bool generateRecordProperty = false)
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
