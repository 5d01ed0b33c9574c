/*
 * Converts between zero-based column and row indexes and spreadsheet references such as "B3".
 * ToExcelPosition splits a reference into leading letters and trailing digits, converting the
 * letters with ToIntIndex and the row by subtracting one.
 */
using System.Text.RegularExpressions;

using CommunityToolkit.Diagnostics;

namespace Cydevex.Extensions.Collections.Bidimensional;

public static class ExcelCellPosition
{
    public static string ToExcelColumn(int index)
    {
        Guard.IsGreaterThanOrEqualTo(index, 0);

        var result = "";
        do
        {
            // Builds the letters right to left, and subtracting one after each division makes A
            // follow Z. For 27: 1 gives B and index becomes 0; 0 gives A, then -1 ends the loop
            // with "AB".
            result = Convert.ToChar((index % 26) + 65) + (string.IsNullOrEmpty(result) ? "" : result);
            index = index / 26 - 1;
        } while (index > -1);

        return result;
    }

    public static (int x, int y) ToExcelPosition(string excelpos)
    {
        Guard.IsNotNullOrWhiteSpace(excelpos);
        var column = GetColumnName(excelpos);
        var line = GetRowName(excelpos);

        var columnNumber = ToIntIndex(column.ToUpperInvariant());
        var rowNumber = int.Parse(line) - 1;
        return (columnNumber, rowNumber);
    }

    public static int ToIntIndex(string excelIndex)
    {
        Guard.IsNotNullOrWhiteSpace(excelIndex);
        var letters = excelIndex.ToCharArray();

        foreach (var c in letters)
        {
            Guard.IsBetweenOrEqualTo(c, 'A', 'Z');
        }

        var result = 0;
        var index = 0;
        foreach (var letter in letters.Reverse())
        {
            var mul = ((letter - 'A' + 1) * (int)Math.Pow(26, index));
            result += mul;
            index++;
        }
        // Inverse of ToExcelColumn: "AB" sums 2 + 1 × 26 = 28, and less one gives 27.
        return result - 1;
    }

    private static string GetColumnName(string cellName)
    {
        var regex = new Regex("^[A-Za-z]+");
        return regex.Match(cellName).Value;
    }

    private static string GetRowName(string cellName)
    {
        var regex = new Regex(@"\d+$");
        return regex.Match(cellName).Value;
    }
}
