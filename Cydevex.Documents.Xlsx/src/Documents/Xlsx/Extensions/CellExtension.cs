/*
 * Turns a cell's reference into a (column, row) pair through ExcelCellPosition, and returns (-1,
 * -1) when the cell has no reference.
 */
using DocumentFormat.OpenXml.Spreadsheet;
using Cydevex.Extensions.Collections.Bidimensional;
using System.Diagnostics.CodeAnalysis;

namespace Cydevex.Documents.Xlsx.Extensions;

public static class CellExtension
{
	[RequiresUnreferencedCode("will sure")]
	public static (int ColumnIndex, int RowIndex) GetPosition(this Cell cell)
	{
		var reference = cell.CellReference?.Value;
		return reference is null ? (-1, -1) : ExcelCellPosition.ToExcelPosition(reference);
	}

}
