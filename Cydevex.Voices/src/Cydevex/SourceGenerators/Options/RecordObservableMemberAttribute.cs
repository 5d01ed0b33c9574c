/*
 * Marks a class or struct, at most once and not inherited by derived types, with a record type
 * plus a property name, a member prefix and a GenerateRecordProperty flag. The constructor stores
 * each value unchanged.
 */
using System;

namespace Cydevex.SourceGenerators.Options;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
internal sealed class RecordObservableMemberAttribute : Attribute
{
    /// <summary>
    /// Only recordType is required, and the other three fall back to CurrentValue, Internal and
    /// false.
    /// </summary>
    public RecordObservableMemberAttribute(
        Type recordType,
        string recordProperty = "CurrentValue",
        string generateMemberPrefix = "Internal",
        bool generateRecordProperty = false
    )
    {
        RecordType = recordType;
        RecordProperty = recordProperty;
        GenerateMemberPrefix = generateMemberPrefix;
        GenerateRecordProperty = generateRecordProperty;
    }


    //---------------------------------------------------------------------
    //
    //  Properties
    //
    //---------------------------------------------------------------------

    public Type RecordType { get; }
    public string RecordProperty { get; }


    public string GenerateMemberPrefix { get; }
    public bool GenerateRecordProperty { get; }
}
