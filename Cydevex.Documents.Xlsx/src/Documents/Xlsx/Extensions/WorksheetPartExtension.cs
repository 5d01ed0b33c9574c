/*
 * Reads a worksheet part's declared range and rows. Dimension returns the range text stored in the
 * dimension element, SheetDimension turns it into column and row spans through DimensionParser,
 * and Rows yields the rows of the first SheetData element, or none when there is no such element.
 */
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Cydevex.Documents.Xlsx.Utility;
using System.Diagnostics.CodeAnalysis;

namespace Cydevex.Documents.Xlsx.Extensions;

public static class WorksheetPartExtension
{
	public static (int colSpan, int rowSpan) SheetDimension(WorksheetPart worksheetPart)
		=> DimensionParser.Parse(worksheetPart.Dimension());

	[RequiresUnreferencedCode("将来的にトリミング可能にする予定---")]
	public static string? Dimension(this WorksheetPart worksheetPart)
		=> worksheetPart.Worksheet.SheetDimension?.Reference?.Value;


	/// <summary>
	/// <para>
	/// Excel ワークシートに存在する <see cref="Row" /> クラスの <see cref="IEnumerable{Row}" /> を返します。
	/// </para>
	/// </summary>
	/// <param name="worksheetPart"></param>
	[RequiresUnreferencedCode("将来的にトリミング可能にする予定---")]
	public static IEnumerable<Row> Rows(this WorksheetPart worksheetPart)
	{
		var sheetData = worksheetPart.Worksheet.GetFirstChild<SheetData>();
		return sheetData is null ? Enumerable.Empty<Row>() : sheetData.Elements<Row>();
	}

}
