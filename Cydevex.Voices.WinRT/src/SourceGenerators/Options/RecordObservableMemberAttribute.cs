/*
 * Holds settings for a class or struct, once per type and not inherited: a required record type
 * plus optional names for the record property and member prefix, and a generation flag.
 */
#nullable enable
using System;

namespace Cydevex.SourceGenerators.Options;
/// <summary>
/// <see langword="record"/>の<see langword="partial"/>プロパティに<see cref="CurrentValue"/>と<see cref="IObservable{T}"/>を生成する
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
sealed class RecordObservableMemberAttribute : Attribute
{
    /// <summary>
    /// Only recordType is required; omitted arguments become "CurrentValue", "Internal" and false.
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

    /// <summary>
    /// Stays false unless the caller passes true explicitly.
    /// </summary>
    public bool GenerateRecordProperty { get; }
}
