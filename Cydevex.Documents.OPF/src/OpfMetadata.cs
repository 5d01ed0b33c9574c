/*
 * Pairs a metadata name with its value as an IMetadata record.
 */
using Cydevex.Documents.DataModel.Metadata;

namespace Cydevex.Documents.OPF;

public sealed record OpfMetadata(string Name, string Value) : IMetadata;
