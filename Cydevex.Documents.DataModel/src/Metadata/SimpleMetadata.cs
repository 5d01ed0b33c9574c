namespace Cydevex.Documents.DataModel.Metadata;

/// <summary>
/// 名前と値だけを持つメタデータです。
/// </summary>
public sealed record SimpleMetadata(string Name, string? Value) : IMetadata;
