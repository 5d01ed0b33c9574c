/*
 * Pairs a sheet's workbook entry details with the worksheet part that holds its content.
 */
using DocumentFormat.OpenXml.Packaging;

namespace Cydevex.Documents.Xlsx.Types;

public sealed record WorkSheetInfo(SheetInfo SheetInfo, WorksheetPart WorksheetPart);
