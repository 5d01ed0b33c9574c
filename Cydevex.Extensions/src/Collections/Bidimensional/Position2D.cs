using CommunityToolkit.HighPerformance;
using Cydevex.Extensions.Collections.Table;

namespace Cydevex.Extensions.Collections.Bidimensional;

/// <summary>
/// ２次元配列の位置を表します
/// </summary>
public readonly record struct Position2D(int RowIndex, int ColumnIndex)
{
    /// <summary>
    /// 無効な位置を表す <see cref="Position2D"/> を取得します
    /// </summary>
    public static Position2D Invalid { get; } = new(-1, -1);
    /// <summary>
    /// <paramref name="span"/> 内に <see cref="Position2D"/> が含まれているかどうか
    /// </summary>
    public bool IsValid<T>(ReadOnlySpan2D<T> span)
        => RowIndex switch
        {
            < 0 => false,
            var x when x >= span.Height => false,
            _ => true
        } && ColumnIndex switch
        {
            < 0 => false,
            var x when x >= span.Width => false,
            _ => true
        };

    /// <summary>
    /// <paramref name="rowDiff"/> と <paramref name="columnDiff"/> の分だけ <see cref="Position2D"/> を移動した値を取得
    /// </summary>
    public Position2D Move(int rowDiff, int columnDiff) => new(RowIndex: RowIndex + rowDiff, ColumnIndex: ColumnIndex + columnDiff);

    /// <summary>
    /// <paramref name="rowDiff"/> の分だけ <see cref="Position2D"/> を移動した値を取得
    /// </summary>
    public Position2D MoveRow(int rowDiff) => this with { RowIndex = RowIndex + rowDiff };
    /// <summary>
    /// <paramref name="columnDiff"/> の分だけ <see cref="Position2D"/> を移動した値を取得
    /// </summary>
    public Position2D MoveColumn(int columnDiff) => this with { ColumnIndex = ColumnIndex + columnDiff };

    /// <summary>
    /// 一つ次の <see cref="RowIndex"/> の <see cref="Position2D"/> を取得
    /// </summary>
    public Position2D GetNextRow() => this with { RowIndex = RowIndex + 1 };
    /// <summary>
    /// 一つ次の <see cref="ColumnIndex"/> の <see cref="Position2D"/> を取得
    /// </summary>
    public Position2D GetNextColumn() => this with { ColumnIndex = ColumnIndex + 1 };

    /// <summary>
    /// 一つ前の <see cref="RowIndex"/> の <see cref="Position2D"/> を取得
    /// </summary>
    public Position2D GetPreviousRow() => this with { RowIndex = RowIndex - 1 };
    /// <summary>
    /// 一つ前の <see cref="ColumnIndex"/> の <see cref="Position2D"/> を取得
    /// </summary>
    public Position2D GetPreviousColumn() => this with { ColumnIndex = ColumnIndex - 1 };

    /// <summary>
    /// Excelの位置形式に文字列化
    /// </summary>
    public string ToExcelPosition() => $"{ExcelCellPosition.ToExcelColumn(ColumnIndex)}{RowIndex + 1}";

    /// <summary>
    /// 表示用に文字列化
    /// </summary>
    public string ToDisplayString() => $"{RowIndex + 1}行目 {ColumnIndex + 1}列目";

    /// <summary>
    /// <paramref name="row"/> 行目から <paramref name="column"/> 列目の <see cref="Position2D"/> を順番で列挙する <see cref="IEnumerable{T}"/> を取得
    /// </summary>
    public static IEnumerable<Position2D> Range(int row, int column)
    {
        // Yields nothing when row or column is zero or negative. Nothing runs until the result is
        // enumerated.
        for (var r = 0; r < row; r++)
        {
            for (var c = 0; c < column; c++)
            {
                // Row-major order, so (0,0), (0,1) … (0,column-1) comes before (1,0).
                yield return new Position2D(r, c);
            }
        }
    }

    /// <summary>
    /// <paramref name="positions"/> を指定された <paramref name="priority"/>, <paramref name="horizontalOrientation"/>, <paramref name="verticalOrientation"/> で並び替えた値を取得
    /// </summary>
    public static IEnumerable<Position2D> Order(IEnumerable<Position2D> positions, TableOrientationPriority priority, TableHorizontalOrientation horizontalOrientation, TableVerticalOrientation verticalOrientation)
    {
        // OrderBy is stable and deferred. Positions with equal keys, including duplicates, keep
        // their input order, and positions is read only when the result is enumerated.
        return positions.OrderBy(p => GetOrderValue(p, priority, horizontalOrientation, verticalOrientation));
    }

    /// <summary>
    /// <see cref="Order"/> の内部処理
    /// </summary>
    private static long GetOrderValue(Position2D position, TableOrientationPriority priority, TableHorizontalOrientation horizontalOrientation, TableVerticalOrientation verticalOrientation)
    {
        // Subtracting from int.MaxValue reverses the order of non-negative indices while keeping
        // the key non-negative.
        long primaryOrder = horizontalOrientation == TableHorizontalOrientation.LeftToRight ? position.ColumnIndex : int.MaxValue - position.ColumnIndex;
        long secondaryOrder = verticalOrientation == TableVerticalOrientation.TopToBottom ? position.RowIndex : int.MaxValue - position.RowIndex;

        // Packs both keys into one long. The key multiplied by int.MaxValue is the major key, so
        // the column key leads for VerticalFirst and the row key leads for HorizontalFirst, as in
        // ReadOnlyMemory2DHelper.Index. The product is computed in long, so it cannot overflow.
        // Example with LeftToRight, TopToBottom and HorizontalFirst: (row 0, col 5) gives 5, which
        // sorts before (row 1, col 0) at int.MaxValue.
        return priority == TableOrientationPriority.VerticalFirst
            ? primaryOrder * int.MaxValue + secondaryOrder
            : primaryOrder + secondaryOrder * int.MaxValue;
    }
}
