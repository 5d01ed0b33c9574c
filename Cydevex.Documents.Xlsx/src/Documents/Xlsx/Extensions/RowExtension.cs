/*
 * Lists a row's direct Cell children lazily, in document order.
 */
using DocumentFormat.OpenXml.Spreadsheet;
using System.Diagnostics.CodeAnalysis;

namespace Cydevex.Documents.Xlsx.Extensions;

public static class RowExtension
{
	[RequiresUnreferencedCode("will sure")]
	public static IEnumerable<Cell> Cells(this Row row)
		=> row.Elements<Cell>();
}
