/*
 * Builds a one-sheet workbook with ClosedXML and reads it through
 * XlsxMultiTableDocumentDataSerializer as one table chapter plus metadata. It then changes a cell
 * and serializes to a second file. Both the sheet, read with ClosedXML, and the title metadata,
 * read back through the serializer, are checked.
 */
using ClosedXML.Excel;
using Cydevex.Documents.Xlsx;

namespace JukeDoX4.Tests.OpenXml;

public class XlsxTests
{
    [Fact]
    public async Task ReadsTablesAndWritesThemBack()
    {
        // Both workbooks go in a fresh temporary folder, which the finally block deletes with its
        // contents.
        var directory = Directory.CreateTempSubdirectory();
        try
        {
            var source = Path.Combine(directory.FullName, "in.xlsx");
            using (var workbook = new XLWorkbook())
            {
                var sheet = workbook.Worksheets.Add("表1");
                sheet.Cell(1, 1).Value = "名前";
                sheet.Cell(1, 2).Value = "数";
                sheet.Cell(2, 1).Value = "りんご";
                sheet.Cell(2, 2).Value = 3;
                workbook.Properties.Title = "題名";
                workbook.SaveAs(source);
            }

            var serializer = new XlsxMultiTableDocumentDataSerializer();
            using var data = await serializer.Deserialize(source, null, CancellationToken.None);
            var table = Assert.Single(data.TableChapters).Table;
            Assert.Equal("表1", table.Name);
            // The header row comes back as row 0, and the number 3 comes back as the text "3".
            Assert.Equal([["名前", "数"], ["りんご", "3"]], table.Rows.Select(r => r.Select(c => c.TextValue)));
            Assert.Contains(data.Metadata, x => x is { Name: "title", Value: "題名" });

            // Row 1, column 0 is the cell that held りんご.
            table.Rows[1][0].TextValue = "みかん";
            var destination = Path.Combine(directory.FullName, "out.xlsx");
            await serializer.Serialize(destination, data, CancellationToken.None);

            using var workbookBack = new XLWorkbook(destination);
            var sheetBack = workbookBack.Worksheet("表1");
            Assert.Equal("みかん", sheetBack.Cell(2, 1).GetString());
            // The untouched numeric cell still reads as 3.
            Assert.Equal("3", sheetBack.Cell(2, 2).GetString());
            using var back = await serializer.Deserialize(destination, null, CancellationToken.None);
            Assert.Contains(back.Metadata, x => x is { Name: "title", Value: "題名" });
        }
        finally
        {
            directory.Delete(true);
        }
    }
}
