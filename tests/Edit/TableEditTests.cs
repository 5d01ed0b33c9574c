/*
 * Opens a CSV and an Excel workbook into a FileListHost's list, changes their tables as the table
 * editor would, saves them as copies into the host's save folder and checks the saved files. The
 * CSV test adds a column and fills a cell in it. The workbook test checks that date-like strings
 * stored as text come back as text.
 */
using ClosedXML.Excel;
using Cydevex.Documents.DataModel;
using Cydevex.JukeDoX.FileList;
using JukeDoX4.Tests.Documents;
using JukeDoX4.Tests.FileList;

namespace JukeDoX4.Tests.Edit;

/// <summary>
/// Tables opened into the file list, edited as the table editor edits them and saved as copies.
/// </summary>
public sealed class TableEditTests : IDisposable
{
    private readonly TempDirectory _dir = new();

    public void Dispose() => _dir.Dispose();

    private async Task<(FileListHost Host, FileListItem Item)> Open(string path)
    {
        var host = new FileListHost(_dir.Path);
        return (host, Assert.Single(await host.Factory.OpenFromPathAsync([path], CancellationToken.None)));
    }

    [Fact]
    public async Task A_column_added_to_a_table_gives_every_existing_row_its_cell_and_is_saved()
    {
        var (host, item) = await Open(_dir.Write("list.csv", "名前,読み\n東京,とうきょう\n"));
        var table = Assert.IsType<SingleTableDocumentData>(item.Data.Value).Table;

        // What the table editor's "列を追加" runs.
        table.Columns.AddNew();
        // AddNew gives each existing row a third cell, so index [2] below is in range. The header
        // row's new cell is empty, which is written as the trailing comma in "名前,読み,".
        Assert.All(table.Rows, row => Assert.Equal(3, row.Count));
        table.Rows[1][2].TextValue = "関東";
        await item.SaveAsync(CancellationToken.None);

        Assert.Equal("名前,読み,\n東京,とうきょう,関東\n",
            File.ReadAllText(Path.Combine(host.Answers.SaveFolder, "list.csv")).ReplaceLineEndings("\n"));
    }

    [Fact]
    public async Task Text_cells_of_a_saved_workbook_stay_text()
    {
        var source = Path.Combine(_dir.Path, "sheet.xlsx");
        using (var workbook = new XLWorkbook())
        {
            var sheet = workbook.Worksheets.Add("予定");
            // A string passed to SetValue is stored as text, so "4月1日" starts as text in the
            // source workbook.
            sheet.Cell(1, 1).SetValue("4月1日");
            sheet.Cell(1, 2).SetValue("5月5日");
            sheet.Cell(2, 1).SetValue("入学式");
            workbook.SaveAs(source);
        }
        var (host, item) = await Open(source);
        // Rows[1][0] is the second sheet row and first column, because the sheet's first row is
        // read as data, not as a header.
        Assert.IsType<MultiTableDocumentData>(item.Data.Value).TableChapters[0].Table.Rows[1][0].TextValue = "始業式";
        await item.SaveAsync(CancellationToken.None);

        using var saved = new XLWorkbook(Path.Combine(host.Answers.SaveFolder, "sheet.xlsx"));
        var back = saved.Worksheet("予定");
        Assert.Equal(["4月1日", "5月5日", "始業式"], new[] { back.Cell(1, 1), back.Cell(1, 2), back.Cell(2, 1) }.Select(x => x.GetFormattedString()));
        // The formatted strings alone would still match if a value had become a date shown the
        // same way, so the data type is checked as well.
        Assert.Equal(XLDataType.Text, back.Cell(1, 1).DataType);
    }
}
