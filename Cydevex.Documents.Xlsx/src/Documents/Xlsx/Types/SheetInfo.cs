/*
 * Immutable record of a sheet's name, id, optional SheetId and hidden flag.
 */
using DocumentFormat.OpenXml.Packaging;

namespace Cydevex.Documents.Xlsx.Types;

public sealed record SheetInfo(string Name, string Id, uint? SheetId, bool IsHidden);
