/*
 * Converts ClosedXML worksheets into ObservableTable objects, gathers metadata and rubies from an
 * Open XML package, and writes tables into a new workbook. Reading sizes a sheet by its last used
 * column and row, then picks the raw or calculated reader by cell count. Writing makes two passes
 * over one stream: ClosedXML saves cell text, then the Open XML SDK reopens it to add metadata and
 * ruby custom properties.
 */
using ClosedXML.Excel;
using DocumentFormat.OpenXml.Packaging;
using Cydevex.Documents.DataModel.Metadata;
using Cydevex.Documents.DataModel.Ruby;
using Cydevex.Documents.OpenXml;
using Cydevex.Documents.Xlsx.CustomProperty;
using Cydevex.Documents.Xlsx.Extensions;
using Cydevex.Documents.Xlsx.Utility;
using Cydevex.Extensions.Collections.Bidimensional;
using Cydevex.Extensions.Collections.Table;

namespace Cydevex.Documents.Xlsx;

public static partial class XlsxApi
{
	private static ObservableTable ToObservableTable(this IXLWorksheet worksheet)
	{
		var (columns, rows) = (
			worksheet.LastColumnUsed()?.ColumnNumber() ?? 0,
			worksheet.LastRowUsed()?.RowNumber() ?? 0
		);

		// Products of 200 or more use the raw reader, which keeps formula text; 10 columns by 20
		// rows gives 200 and goes raw, while 10 by 19 gives 190 and stores formatted values only.
		return columns * rows >= 200
			       ? ReadTableRaw(worksheet, columns, rows)
			       : ReadTableCalculate(worksheet, columns, rows);
	}

	private static ObservableTable ReadTableRaw(this IXLWorksheet worksheet, int columnCount, int rowCount)
	{
		var table = new ObservableTable(worksheet.Name, i => XLHelper.GetColumnLetterFromNumber(i + 1, false));
		for (var i = 1; i <= columnCount; i++)
		{
			table.Columns.AddNew();
		}
		// Every row up to the last used one gets a table row, even one with no used cells, so row
		// indexes stay aligned with the sheet.
		for (var rowNumber = 1; rowNumber <= rowCount; rowNumber++)
		{
			var row    = worksheet.Row(rowNumber);
			var newRow = table.Rows.AddNew();
			newRow.EnsureColumnCount(row.CellsUsed().Count());
			foreach (var cell in row.CellsUsed())
			{
				// Formula cells store their A1 formula text instead of the displayed result.
				if (cell.HasFormula)
				{
					newRow.GetCell(cell.Address.ColumnLetter).TextValue = cell.FormulaA1;
				}
				else
				{
					newRow.GetCell(cell.Address.ColumnLetter).TextValue = cell.GetFormattedString();
				}
			}
		}

		return table;
	}

	private static ObservableTable ReadTableCalculate(IXLWorksheet worksheet, int columnCount, int rowCount)
	{
		var table = new ObservableTable(worksheet.Name, i => XLHelper.GetColumnLetterFromNumber(i + 1, false));
		for (var i = 1; i <= columnCount; i++)
		{
			table.Columns.AddNew();
		}
		for (var rowNumber = 1; rowNumber <= rowCount; rowNumber++)
		{
			var row    = worksheet.Row(rowNumber);
			var newRow = table.Rows.AddNew();
			newRow.EnsureColumnCount(row.CellsUsed().Count());
			foreach (var cell in row.CellsUsed())
			{
				newRow.GetCell(cell.Address.ColumnLetter).TextValue = cell.GetFormattedString();
			}
		}

		return table;
	}

	public static IEnumerable<IMetadata> GetMetaData(this SpreadsheetDocument document)
	{
		var coreProperties = document.CoreFilePropertiesPart?.ReadProperties() ?? Enumerable.Empty<IMetadata>();
		var customProperties = MetadataCustomProperty.Read(document);
		// DistinctBy keeps the first entry per name, so a core property wins over a custom one
		// with the same name.
		return coreProperties.Concat(customProperties).DistinctBy(x => x.Name).ToArray();
	}

	public static IEnumerable<IRuby> GetRubies(this SpreadsheetDocument document)
	{
		var excelRubies = document.SharedStringTable()?.Rubies() ?? Enumerable.Empty<IRuby>();
		var customRubies = RubyCustomProperty.Read(document);
		// Rubies from the shared string table win over custom ones with the same base.
		return excelRubies.Concat(customRubies).DistinctBy(x => x.RubyBase).ToArray();
	}

	public static void Create(Stream stream,
	                          IEnumerable<ObservableTable> tables,
	                          IEnumerable<IMetadata> metadata,
	                          IEnumerable<IRuby> rubies)
	{
		var workbook = new XLWorkbook();
		foreach (var table in tables)
		{
			var worksheet = workbook.Worksheets.Add(table.Name);
			for (var rowIndex = 0; rowIndex < table.Rows.Count; rowIndex++)
			{
				var row = table.Rows[rowIndex];
				for (var columnIndex = 0; columnIndex < table.Columns.Count; columnIndex++)
				{
					// SetValue keeps the text as text; the Value setter would parse "4月1日" into a date.
					worksheet.Cell(rowIndex + 1, columnIndex + 1).SetValue(row[columnIndex].TextValue);
				}
			}
		}
		workbook.SaveAs(stream);
		// The workbook is disposed and the stream rewound to its start before the Open XML SDK
		// reopens it for editing.
		workbook.Dispose();

		stream.Seek(0, SeekOrigin.Begin);
		using var document = SpreadsheetDocument.Open(stream, true);
		MetadataCustomProperty.Write(document, metadata);
		RubyCustomProperty.Write(document, rubies);
		document.Save();
	}
}
