/*
 * Reads a dimension range as (columns, rows) from the position of its last colon-separated cell;
 * null or colon-less input, even a single cell, yields (0, 0).
 */
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Cydevex.Documents.OpenXml;
using Cydevex.Extensions.Collections.Bidimensional;

namespace Cydevex.Documents.Xlsx.Utility;

public static class DimensionParser
{
	public static (int columns, int rows) Parse(string? dimension)
	{
		if (dimension is null)
			return (0, 0);
		if (!dimension.Contains(':'))
			return (0, 0);
		return ExcelCellPosition.ToExcelPosition(dimension.Split(':').Last());
	}
}
