/*
 * Extension methods over a read-only 2D memory that read cells by Position2D, convert between
 * positions and linear indices, and move a cursor one cell at a time. A traversal order is set by
 * three arguments: a priority (row-major or column-major) and a horizontal and a vertical
 * orientation, each of which may reverse its axis. Index and the index overload of Goto are
 * inverses under the same arguments, and MoveToFirst, MoveToLast, MoveNext and MovePrevious walk
 * the order that Index numbers. MoveRight, MoveDown, MoveLeft and MoveUp step in fixed grid
 * directions instead, and use a Position2DMoveStrategy to decide where to land when the step
 * leaves the grid. Nothing is stored between calls, and most results are checked with
 * Position2D.IsValid against the memory's span, so Position2D.Invalid is returned where an
 * exception might otherwise be thrown.
 */
using CommunityToolkit.HighPerformance;
using Cydevex.Extensions.Collections.Table;

namespace Cydevex.Extensions.Collections.Bidimensional {
    public static class ReadOnlyMemory2DHelper {
        /// <summary>
        /// Called only by GetValue, once the position has failed IsValid.
        /// </summary>
        private static void ThrowIndexOutOfRange() {
            throw new IndexOutOfRangeException(); // exception generator to improve performances
        }

        /// <summary>
        /// Gives the strict form of the read: an out-of-range position raises
        /// IndexOutOfRangeException, while SafeGetValue returns a default value for the same input.
        /// </summary>
        public static T GetValue<T>(this ReadOnlyMemory2D<T> memory, Position2D position) {
            if (!position.IsValid(memory.Span)) ThrowIndexOutOfRange();

            // The span indexer takes the row first and the column second, matching Position2D's
            // RowIndex and ColumnIndex.
            return memory.Span[position.RowIndex, position.ColumnIndex];
        }

        /// <summary>
        /// Returns default(T) when the position fails IsValid, so a default result cannot tell an
        /// out-of-range position from a cell that actually holds the default value.
        /// </summary>
        public static T? SafeGetValue<T>(this ReadOnlyMemory2D<T> memory, Position2D position) {
            return position.IsValid(memory.Span) ? memory.Span[position.RowIndex, position.ColumnIndex] : default;
        }

        /// <summary>
        /// Flattens a position into its rank in the traversal order set by the three orientation
        /// arguments, from 0 to Width*Height-1; Goto with an index reverses this. Returns -1 for an
        /// invalid position or an unrecognised priority.
        /// </summary>
        public static int Index<T>(
            this ReadOnlyMemory2D<T> memory,
            Position2D position,
            TableOrientationPriority priority,
            TableHorizontalOrientation horizontalOrientation,
            TableVerticalOrientation verticalOrientation
        ) {
            // Rejecting invalid positions here keeps the flipped coordinates below in range, so
            // the result never lands outside 0..Width*Height-1.
            if (!position.IsValid(memory.Span)) return -1;

            var width = memory.Width;
            var height = memory.Height;
            switch (priority) {
                // Row-major order. Each axis is first mirrored when its orientation runs
                // backwards, then rows are counted in whole widths. Example, 3 rows by 4 columns,
                // position row 1 column 2: LeftToRight and TopToBottom give 1*4+2 = 6; RightToLeft
                // mirrors the column to 4-1-2 = 1 and gives 5.
                case TableOrientationPriority.HorizontalFirst: {
                        var rowIndex = verticalOrientation == TableVerticalOrientation.TopToBottom
                            ? position.RowIndex
                            : height - 1 - position.RowIndex;
                        var columnIndex = horizontalOrientation == TableHorizontalOrientation.LeftToRight
                            ? position.ColumnIndex
                            : width - 1 - position.ColumnIndex;
                        // Whole rows already passed contribute width cells each, and the column
                        // gives the offset within the current row.
                        return rowIndex * width + columnIndex;
                    }

                // Column-major order. Whole columns contribute height cells each. Same 3 by 4
                // grid, row 1 column 2, LeftToRight and TopToBottom: 2*3+1 = 7; BottomToTop
                // mirrors the row to 3-1-1 = 1 and gives 2*3+1 = 7 as well.
                case TableOrientationPriority.VerticalFirst: {
                        var columnIndex = horizontalOrientation == TableHorizontalOrientation.LeftToRight
                            ? position.ColumnIndex
                            : width - 1 - position.ColumnIndex;
                        var rowIndex = verticalOrientation == TableVerticalOrientation.TopToBottom
                            ? position.RowIndex
                            : height - 1 - position.RowIndex;
                        return columnIndex * height + rowIndex;
                    }

                // An unrecognised priority has no order, so it gets the same -1 as an invalid
                // position.
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Returns the corner that Index maps to 0. That corner is the same for both priorities,
        /// which is why no priority is taken. Example, 3 by 4 with RightToLeft and BottomToTop: row
        /// 2, column 3.
        /// </summary>
        public static Position2D MoveToFirst<T>(
            this ReadOnlyMemory2D<T> memory,
            TableHorizontalOrientation horizontalOrientation,
            TableVerticalOrientation verticalOrientation
        ) {
            // With no cells the method returns row 0, column 0 directly, without an IsValid check,
            // so callers cannot take this result as proof that a cell exists.
            if (memory.Length <= 0) return new Position2D(0, 0);

            var target = memory.Span;
            // The start column is the left edge when reading LeftToRight and the right edge when
            // reading RightToLeft. An unrecognised value falls back to column 0.
            var x = horizontalOrientation switch {
                TableHorizontalOrientation.LeftToRight => 0,
                TableHorizontalOrientation.RightToLeft => memory.Width - 1,
                _ => 0,
            };
            var y = verticalOrientation switch {
                TableVerticalOrientation.TopToBottom => 0,
                TableVerticalOrientation.BottomToTop => memory.Height - 1,
                _ => 0,
            };
            // The constructor takes the row first, so y goes before x.
            var position = new Position2D(y, x);
            return position.IsValid(target) ? position : Position2D.Invalid;
        }

        /// <summary>
        /// Returns the corner opposite MoveToFirst, which Index maps to Length-1 under either
        /// priority. Example, 3 by 4 with LeftToRight and TopToBottom: row 2, column 3, giving
        /// 2*4+3 = 11 row-major and 3*3+2 = 11 column-major.
        /// </summary>
        public static Position2D MoveToLast<T>(
            this ReadOnlyMemory2D<T> memory,
            TableHorizontalOrientation horizontalOrientation,
            TableVerticalOrientation verticalOrientation
        ) {
            // As in MoveToFirst, an empty memory yields row 0, column 0 without validation.
            if (memory.Length <= 0) return new Position2D(0, 0);

            var target = memory.Span;
            var x = horizontalOrientation switch {
                TableHorizontalOrientation.LeftToRight => memory.Width - 1,
                TableHorizontalOrientation.RightToLeft => 0,
                _ => 0,
            };
            var y = verticalOrientation switch {
                TableVerticalOrientation.TopToBottom => memory.Height - 1,
                TableVerticalOrientation.BottomToTop => 0,
                _ => 0,
            };
            var position = new Position2D(y, x);
            return position.IsValid(target) ? position : Position2D.Invalid;
        }

        /// <summary>
        /// Moves to the cell whose Index is one greater under the same arguments. It first steps
        /// along the current line, then falls back to the start of the next line, and returns
        /// Invalid after the last cell instead of wrapping round.
        /// </summary>
        public static Position2D MoveNext<T>(
            this ReadOnlyMemory2D<T> memory,
            Position2D position,
            TableOrientationPriority priority,
            TableHorizontalOrientation horizontalOrientation,
            TableVerticalOrientation verticalOrientation
        ) {
            // The span is taken once and used for every IsValid check and for Width and Height in
            // the reset step.
            var target = memory.Span;

            // same row/column
            Position2D withGap;
            // Stage one: one step along the line being read. That is a column step for row-major
            // order and a row step for column-major order, in the direction of the matching
            // orientation.
            switch (priority) {
                case TableOrientationPriority.HorizontalFirst: {
                        switch (horizontalOrientation) {
                            case TableHorizontalOrientation.LeftToRight:
                                withGap = position.GetNextColumn();
                                break;
                            case TableHorizontalOrientation.RightToLeft:
                                withGap = position.GetPreviousColumn();
                                break;
                            default:
                                withGap = position.GetNextColumn();
                                break;
                        }

                        break;
                    }

                case TableOrientationPriority.VerticalFirst: {
                        switch (verticalOrientation) {
                            case TableVerticalOrientation.TopToBottom:
                                withGap = position.GetNextRow();
                                break;
                            case TableVerticalOrientation.BottomToTop:
                                withGap = position.GetPreviousRow();
                                break;
                            default:
                                withGap = position.GetNextColumn();
                                break;
                        }

                        break;
                    }

                default:
                    withGap = position.GetNextColumn();
                    break;
            }

            // Still inside the grid, so the move stays on the same line. Example, 3 by 4,
            // row-major, LeftToRight: from row 1 column 2 this returns row 1 column 3.
            if (withGap.IsValid(target)) return withGap;

            // line gap
            switch (priority) {
                // Stage two: the line is finished, so the move steps across the other axis to the
                // next line, in the direction of the other orientation. This starts from the
                // original position, not from the out-of-range step.
                case TableOrientationPriority.HorizontalFirst: {
                        switch (verticalOrientation) {
                            case TableVerticalOrientation.TopToBottom:
                                withGap = position.GetNextRow();
                                break;
                            case TableVerticalOrientation.BottomToTop:
                                withGap = position.GetPreviousRow();
                                break;
                            default:
                                withGap = position.GetNextRow();
                                break;
                        }

                        break;
                    }

                case TableOrientationPriority.VerticalFirst: {
                        switch (horizontalOrientation) {
                            case TableHorizontalOrientation.LeftToRight:
                                withGap = position.GetNextColumn();
                                break;
                            case TableHorizontalOrientation.RightToLeft:
                                withGap = position.GetPreviousColumn();
                                break;
                            default:
                                withGap = position.GetNextRow();
                                break;
                        }

                        break;
                    }

                default:
                    withGap = position.GetNextRow();
                    break;
            }

            // Stage three: the coordinate along the line is reset to the edge where reading
            // starts. The with expression copies the position and changes only that one
            // coordinate.
            var position2 = withGap;
            switch (priority) {
                case TableOrientationPriority.HorizontalFirst: {
                        switch (horizontalOrientation) {
                            case TableHorizontalOrientation.LeftToRight:
                                // Example, 3 by 4, row-major, LeftToRight and TopToBottom, from
                                // row 1 column 3: stage one gives column 4, which is out of range;
                                // stage two gives row 2; this sets column 0, giving row 2 column
                                // 0, so Index goes from 7 to 8.
                                position2 = withGap with { ColumnIndex = 0 };
                                break;
                            case TableHorizontalOrientation.RightToLeft:
                                position2 = withGap with { ColumnIndex = target.Width - 1 };
                                break;
                            default:
                                position2 = withGap with { ColumnIndex = 0 };
                                break;
                        }

                        break;
                    }

                case TableOrientationPriority.VerticalFirst: {
                        switch (verticalOrientation) {
                            case TableVerticalOrientation.TopToBottom:
                                // In column-major order a new column starts at row 0 when reading
                                // TopToBottom, or at the bottom row when reading BottomToTop (just
                                // below).
                                position2 = withGap with { RowIndex = 0 };
                                break;
                            case TableVerticalOrientation.BottomToTop:
                                position2 = withGap with { RowIndex = target.Height - 1 };
                                break;
                            default:
                                position2 = withGap with { ColumnIndex = 0 };
                                break;
                        }

                        break;
                    }

                default:
                    position2 = withGap with { ColumnIndex = 0 };
                    break;
            }

            // Past the last line the perpendicular step is out of range, so the last cell returns
            // Invalid. Example: from row 2 column 3 in the case above, row 3 fails IsValid.
            return position2.IsValid(target) ? position2 : Position2D.Invalid;
        }

        /// <summary>
        /// Moves to the cell whose Index is one smaller, mirroring MoveNext. Every step is
        /// reversed, and the reset goes to the end of the previous line rather than its start. It
        /// returns Invalid before the first cell.
        /// </summary>
        public static Position2D MovePrevious<T>(
            this ReadOnlyMemory2D<T> memory,
            Position2D position,
            TableOrientationPriority priority,
            TableHorizontalOrientation horizontalOrientation,
            TableVerticalOrientation verticalOrientation
        ) {
            var target = memory.Span;

            // same row/column
            Position2D withGap;
            // Stage one steps backwards along the line, so LeftToRight reading moves to the
            // previous column and RightToLeft reading moves to the next one.
            switch (priority) {
                case TableOrientationPriority.HorizontalFirst: {
                        switch (horizontalOrientation) {
                            case TableHorizontalOrientation.LeftToRight:
                                withGap = position.GetPreviousColumn();
                                break;
                            case TableHorizontalOrientation.RightToLeft:
                                withGap = position.GetNextColumn();
                                break;
                            default:
                                withGap = position.GetPreviousColumn();
                                break;
                        }

                        break;
                    }

                case TableOrientationPriority.VerticalFirst: {
                        switch (verticalOrientation) {
                            case TableVerticalOrientation.TopToBottom:
                                withGap = position.GetPreviousRow();
                                break;
                            case TableVerticalOrientation.BottomToTop:
                                withGap = position.GetNextRow();
                                break;
                            default:
                                withGap = position.GetPreviousColumn();
                                break;
                        }

                        break;
                    }

                default:
                    withGap = position.GetPreviousColumn();
                    break;
            }

            // Still on the same line, so no line change is needed.
            if (withGap.IsValid(target)) return withGap;

            // line gap
            switch (priority) {
                // Stage two steps back across the other axis, against the other orientation, again
                // starting from the original position.
                case TableOrientationPriority.HorizontalFirst: {
                        switch (verticalOrientation) {
                            case TableVerticalOrientation.TopToBottom:
                                withGap = position.GetPreviousRow();
                                break;
                            case TableVerticalOrientation.BottomToTop:
                                withGap = position.GetNextRow();
                                break;
                            default:
                                withGap = position.GetPreviousRow();
                                break;
                        }

                        break;
                    }

                case TableOrientationPriority.VerticalFirst: {
                        switch (horizontalOrientation) {
                            case TableHorizontalOrientation.LeftToRight:
                                withGap = position.GetPreviousColumn();
                                break;
                            case TableHorizontalOrientation.RightToLeft:
                                withGap = position.GetNextColumn();
                                break;
                            default:
                                withGap = position.GetNextRow();
                                break;
                        }

                        break;
                    }

                default:
                    withGap = position.GetPreviousRow();
                    break;
            }

            var position2 = withGap;
            switch (priority) {
                case TableOrientationPriority.HorizontalFirst: {
                        switch (horizontalOrientation) {
                            case TableHorizontalOrientation.LeftToRight:
                                // Example, 3 by 4, row-major, LeftToRight and TopToBottom, from
                                // row 2 column 0: column -1 fails, the previous row is 1, and the
                                // column becomes Width-1 = 3, giving row 1 column 3, so Index goes
                                // from 8 to 7. From row 0 column 0, row -1 makes the result
                                // Invalid.
                                position2 = withGap with { ColumnIndex = target.Width - 1 };
                                break;
                            case TableHorizontalOrientation.RightToLeft:
                                position2 = withGap with { ColumnIndex = 0 };
                                break;
                            default:
                                position2 = withGap with { ColumnIndex = target.Width - 1 };
                                break;
                        }

                        break;
                    }

                case TableOrientationPriority.VerticalFirst: {
                        switch (verticalOrientation) {
                            case TableVerticalOrientation.TopToBottom:
                                // In column-major TopToBottom reading, the previous column is
                                // entered at its bottom row, which is where that column ends.
                                position2 = withGap with { RowIndex = target.Height - 1 };
                                break;
                            case TableVerticalOrientation.BottomToTop:
                                position2 = withGap with { RowIndex = 0 };
                                break;
                            default:
                                position2 = withGap with { ColumnIndex = target.Width - 1 };
                                break;
                        }

                        break;
                    }

                default:
                    position2 = withGap with { ColumnIndex = target.Width - 1 };
                    break;
            }

            // Before the first cell the step back across the axis fails IsValid, so the result is
            // Invalid rather than a wrap to the end.
            return position2.IsValid(target) ? position2 : Position2D.Invalid;
        }

        /// <summary>
        /// Moves one column to the right on screen, whatever the reading direction. Only when the
        /// right edge is passed do the orientations and the strategy matter: the move then lands in
        /// column 0 of a row chosen by the strategy.
        /// </summary>
        public static Position2D MoveRight<T>(
            this ReadOnlyMemory2D<T> memory,
            Position2D position,
            Position2DMoveStrategy strategy,
            TableHorizontalOrientation horizontalOrientation,
            TableVerticalOrientation verticalOrientation
        ) {
            var target = memory.Span;

            // move right by 1 column
            var withGap = position.GetNextColumn();
            // Inside the grid, the result depends on neither orientation nor the strategy. An
            // unrecognised vertical orientation only throws once this early return is passed.
            if (withGap.IsValid(target)) return withGap;

            // column 0
            var columnIndex = 0;

            // calculate line index diff for same direction
            int lineIndexDiff;
            // True when moving right agrees with the reading direction. Then leaving the right
            // edge goes to the next row in reading order; otherwise it goes to the previous one.
            bool horizontalOriented = horizontalOrientation == TableHorizontalOrientation.LeftToRight;
            if (horizontalOriented) {
                // Example, 3 by 4, LeftToRight and TopToBottom, from row 1 column 3: the
                // difference is +1, so ChangeLine lands on row 2 column 0. With RightToLeft and
                // TopToBottom the difference is -1 and it lands on row 0 column 0.
                lineIndexDiff = verticalOrientation switch {
                    TableVerticalOrientation.TopToBottom => 1,
                    TableVerticalOrientation.BottomToTop => -1,
                    _ => throw new ArgumentException("", nameof(verticalOrientation)),
                };
            } else {
                lineIndexDiff = verticalOrientation switch {
                    TableVerticalOrientation.TopToBottom => -1,
                    TableVerticalOrientation.BottomToTop => 1,
                    _ => throw new ArgumentException("", nameof(verticalOrientation)),
                };
            }

            // ChangeLine fails at the last row to be reached. ChangeLineLoop wraps round to the
            // opposite row. KeepLine stays on the same row.
            switch (strategy) {
                case Position2DMoveStrategy.ChangeLine: {
                        // If the row after the change is outside the grid, the move ends with
                        // Invalid.
                        withGap = new Position2D(position.RowIndex + lineIndexDiff, columnIndex);
                        return withGap.IsValid(target) ? withGap : Position2D.Invalid;
                    }

                // This tries the adjacent row first, exactly as ChangeLine does, and only wraps if
                // that row is outside the grid.
                case Position2DMoveStrategy.ChangeLineLoop: {
                        withGap = new Position2D(position.RowIndex + lineIndexDiff, columnIndex);
                        if (withGap.IsValid(target)) return withGap;

                        // line loopback
                        int lineIndex;
                        // The wrap row is the one that the row difference starts from: the top for
                        // +1 under TopToBottom, the bottom under BottomToTop, and reversed when
                        // the reading direction is RightToLeft. Example, 3 by 4, LeftToRight and
                        // TopToBottom, from row 2 column 3: row 3 fails, so the result is row 0
                        // column 0.
                        if (horizontalOriented) {
                            lineIndex = verticalOrientation switch {
                                TableVerticalOrientation.TopToBottom => 0,
                                TableVerticalOrientation.BottomToTop => memory.Height - 1,
                                _ => throw new ArgumentException("", nameof(verticalOrientation)),
                            };
                        } else {
                            lineIndex = verticalOrientation switch {
                                TableVerticalOrientation.TopToBottom => memory.Height - 1,
                                TableVerticalOrientation.BottomToTop => 0,
                                _ => throw new ArgumentException("", nameof(verticalOrientation)),
                            };
                        }

                        withGap = new Position2D(lineIndex, columnIndex);
                        return withGap.IsValid(target) ? withGap : Position2D.Invalid;
                    }

                // KeepLine wraps within the row. Example, from row 1 column 3 it returns row 1
                // column 0.
                case Position2DMoveStrategy.KeepLine: {
                        withGap = new Position2D(position.RowIndex, columnIndex);
                        return withGap.IsValid(target) ? withGap : Position2D.Invalid;
                    }

                // An unrecognised strategy reports Invalid instead of throwing.
                default:
                    return Position2D.Invalid;
            }
        }

        /// <summary>
        /// Moves one row down on screen, the column counterpart of MoveRight. Passing the bottom
        /// edge lands in row 0 of a column chosen by the strategy, and the horizontal orientation
        /// decides which way the column changes.
        /// </summary>
        public static Position2D MoveDown<T>(
            this ReadOnlyMemory2D<T> memory,
            Position2D position,
            Position2DMoveStrategy strategy,
            TableHorizontalOrientation horizontalOrientation,
            TableVerticalOrientation verticalOrientation
        ) {
            var target = memory.Span;

            // move down by 1 line
            var withGap = position.GetNextRow();
            // A plain step down that stays inside the grid ignores both orientations and the
            // strategy.
            if (withGap.IsValid(target)) return withGap;

            // line 0
            var lineIndex = 0;

            // calculate column index diff for same direction
            int columnIndexDiff;
            // True when moving down agrees with TopToBottom reading. Then leaving the bottom goes
            // to the next column in horizontal reading order; under BottomToTop it goes to the
            // previous one.
            bool verticalOriented = verticalOrientation == TableVerticalOrientation.TopToBottom;
            if (verticalOriented) {
                columnIndexDiff = horizontalOrientation switch {
                    TableHorizontalOrientation.LeftToRight => 1,
                    TableHorizontalOrientation.RightToLeft => -1,
                    _ => throw new ArgumentException("", nameof(horizontalOrientation)),
                };
            } else {
                columnIndexDiff = horizontalOrientation switch {
                    TableHorizontalOrientation.LeftToRight => -1,
                    TableHorizontalOrientation.RightToLeft => 1,
                    _ => throw new ArgumentException("", nameof(horizontalOrientation)),
                };
            }

            switch (strategy) {
                case Position2DMoveStrategy.ChangeLine: {
                        // Example, 3 by 4, TopToBottom and LeftToRight, from row 2 column 1: row 3
                        // fails, the difference is +1, and the result is row 0 column 2. From
                        // column 3 the new column 4 makes ChangeLine return Invalid.
                        withGap = new Position2D(lineIndex, position.ColumnIndex + columnIndexDiff);
                        return withGap.IsValid(target) ? withGap : Position2D.Invalid;
                    }

                // This tries the adjacent column first and wraps only if that column is outside
                // the grid.
                case Position2DMoveStrategy.ChangeLineLoop: {
                        withGap = new Position2D(lineIndex, position.ColumnIndex + columnIndexDiff);
                        if (withGap.IsValid(target)) return withGap;

                        // line loopback
                        int columnIndex;
                        // The wrap column is the one the column difference starts from. Example,
                        // TopToBottom and LeftToRight from row 2 column 3: column 4 fails, so the
                        // result is row 0 column 0.
                        if (verticalOriented) {
                            columnIndex = horizontalOrientation switch {
                                TableHorizontalOrientation.LeftToRight => 0,
                                TableHorizontalOrientation.RightToLeft => memory.Width - 1,
                                _ => throw new ArgumentException("", nameof(horizontalOrientation)),
                            };
                        } else {
                            columnIndex = horizontalOrientation switch {
                                TableHorizontalOrientation.LeftToRight => memory.Width - 1,
                                TableHorizontalOrientation.RightToLeft => 0,
                                _ => throw new ArgumentException("", nameof(horizontalOrientation)),
                            };
                        }

                        withGap = new Position2D(lineIndex, columnIndex);
                        return withGap.IsValid(target) ? withGap : Position2D.Invalid;
                    }

                // KeepLine stays in the same column and returns to its top row.
                case Position2DMoveStrategy.KeepLine: {
                        withGap = new Position2D(lineIndex, position.ColumnIndex);
                        return withGap.IsValid(target) ? withGap : Position2D.Invalid;
                    }

                // As in MoveRight, an unrecognised strategy gives Invalid.
                default:
                    return Position2D.Invalid;
            }
        }

        /// <summary>
        /// Moves one column to the left on screen, mirroring MoveRight. Passing the left edge lands
        /// in the last column, at a row chosen by the strategy.
        /// </summary>
        public static Position2D MoveLeft<T>(
            this ReadOnlyMemory2D<T> memory,
            Position2D position,
            Position2DMoveStrategy strategy,
            TableHorizontalOrientation horizontalOrientation,
            TableVerticalOrientation verticalOrientation
        ) {
            var target = memory.Span;

            // move left by 1 column
            var withGap = position.GetPreviousColumn();
            // Inside the grid this is a plain step left. Otherwise the target column is Width-1.
            if (withGap.IsValid(target)) return withGap;

            // last column
            var columnIndex = memory.Width - 1;

            // calculate line index diff for same direction
            int lineIndexDiff;
            // Here agreement means RightToLeft reading, because that is the direction in which
            // moving left goes forward.
            bool horizontalOriented = horizontalOrientation == TableHorizontalOrientation.RightToLeft;
            if (horizontalOriented) {
                lineIndexDiff = verticalOrientation switch {
                    TableVerticalOrientation.TopToBottom => 1,
                    TableVerticalOrientation.BottomToTop => -1,
                    _ => throw new ArgumentException("", nameof(verticalOrientation)),
                };
            } else {
                // With LeftToRight reading, moving left goes backwards. Example, 3 by 4,
                // LeftToRight and TopToBottom, from row 1 column 0: the difference is -1, and
                // ChangeLine gives row 0 column 3, the inverse of MoveRight.
                lineIndexDiff = verticalOrientation switch {
                    TableVerticalOrientation.TopToBottom => -1,
                    TableVerticalOrientation.BottomToTop => 1,
                    _ => throw new ArgumentException("", nameof(verticalOrientation)),
                };
            }

            switch (strategy) {
                case Position2DMoveStrategy.ChangeLine: {
                        withGap = new Position2D(position.RowIndex + lineIndexDiff, columnIndex);
                        return withGap.IsValid(target) ? withGap : Position2D.Invalid;
                    }

                // Example for ChangeLineLoop, LeftToRight and TopToBottom, from row 0 column 0:
                // row -1 fails, so the move wraps to the bottom row, Height-1 = 2, giving row 2
                // column 3.
                case Position2DMoveStrategy.ChangeLineLoop: {
                        withGap = new Position2D(position.RowIndex + lineIndexDiff, columnIndex);
                        if (withGap.IsValid(target)) return withGap;

                        // line loopback
                        int lineIndex;
                        if (horizontalOriented) {
                            lineIndex = verticalOrientation switch {
                                TableVerticalOrientation.TopToBottom => 0,
                                TableVerticalOrientation.BottomToTop => memory.Height - 1,
                                _ => throw new ArgumentException("", nameof(verticalOrientation)),
                            };
                        } else {
                            lineIndex = verticalOrientation switch {
                                TableVerticalOrientation.TopToBottom => memory.Height - 1,
                                TableVerticalOrientation.BottomToTop => 0,
                                _ => throw new ArgumentException("", nameof(verticalOrientation)),
                            };
                        }

                        withGap = new Position2D(lineIndex, columnIndex);
                        return withGap.IsValid(target) ? withGap : Position2D.Invalid;
                    }

                // KeepLine wraps within the row to its last column.
                case Position2DMoveStrategy.KeepLine: {
                        withGap = new Position2D(position.RowIndex, columnIndex);
                        return withGap.IsValid(target) ? withGap : Position2D.Invalid;
                    }

                default:
                    return Position2D.Invalid;
            }
        }

        /// <summary>
        /// Moves one row up on screen, mirroring MoveDown. Passing the top edge lands in the bottom
        /// row, at a column chosen by the strategy.
        /// </summary>
        public static Position2D MoveUp<T>(
            this ReadOnlyMemory2D<T> memory,
            Position2D position,
            Position2DMoveStrategy strategy,
            TableHorizontalOrientation horizontalOrientation,
            TableVerticalOrientation verticalOrientation
        ) {
            var target = memory.Span;

            // move up by 1 line
            var withGap = position.GetPreviousRow();
            // Inside the grid this is a plain step up. Otherwise the target row is Height-1.
            if (withGap.IsValid(target)) return withGap;

            // last line
            var lineIndex = memory.Height - 1;

            // calculate column index diff for same direction
            int columnIndexDiff;
            // Here agreement means BottomToTop reading, because that is the direction in which
            // moving up goes forward.
            bool verticalOriented = verticalOrientation == TableVerticalOrientation.BottomToTop;
            if (verticalOriented) {
                columnIndexDiff = horizontalOrientation switch {
                    TableHorizontalOrientation.LeftToRight => 1,
                    TableHorizontalOrientation.RightToLeft => -1,
                    _ => throw new ArgumentException("", nameof(horizontalOrientation)),
                };
            } else {
                // Under TopToBottom, moving up goes backwards through the columns. Example, 3 by
                // 4, TopToBottom and LeftToRight, from row 0 column 2: the result is row 2 column
                // 1, the inverse of MoveDown.
                columnIndexDiff = horizontalOrientation switch {
                    TableHorizontalOrientation.LeftToRight => -1,
                    TableHorizontalOrientation.RightToLeft => 1,
                    _ => throw new ArgumentException("", nameof(horizontalOrientation)),
                };
            }

            switch (strategy) {
                case Position2DMoveStrategy.ChangeLine: {
                        withGap = new Position2D(lineIndex, position.ColumnIndex + columnIndexDiff);
                        return withGap.IsValid(target) ? withGap : Position2D.Invalid;
                    }

                case Position2DMoveStrategy.ChangeLineLoop: {
                        withGap = new Position2D(lineIndex, position.ColumnIndex + columnIndexDiff);
                        if (withGap.IsValid(target)) return withGap;

                        // As in MoveDown, the wrap column is the one the column difference starts
                        // from. Example, TopToBottom and LeftToRight from row 0 column 0: column
                        // -1 fails, so the result is row 2 column 3.
                        int columnIndex;
                        if (verticalOriented) {
                            columnIndex = horizontalOrientation switch {
                                TableHorizontalOrientation.LeftToRight => 0,
                                TableHorizontalOrientation.RightToLeft => memory.Width - 1,
                                _ => throw new ArgumentException("", nameof(horizontalOrientation)),
                            };
                        } else {
                            columnIndex = horizontalOrientation switch {
                                TableHorizontalOrientation.LeftToRight => memory.Width - 1,
                                TableHorizontalOrientation.RightToLeft => 0,
                                _ => throw new ArgumentException("", nameof(horizontalOrientation)),
                            };
                        }

                        withGap = new Position2D(lineIndex, columnIndex);
                        return withGap.IsValid(target) ? withGap : Position2D.Invalid;
                    }

                // KeepLine returns to the bottom row of the same column.
                case Position2DMoveStrategy.KeepLine: {
                        withGap = new Position2D(lineIndex, position.ColumnIndex);
                        return withGap.IsValid(target) ? withGap : Position2D.Invalid;
                    }

                default:
                    return Position2D.Invalid;
            }
        }

        /// <summary>
        /// Finds the first cell equal to dest, using the default equality comparer for T, so for
        /// reference types this depends on their Equals. No orientation is applied, and Invalid is
        /// returned when nothing matches.
        /// </summary>
        public static Position2D Goto<T>(this ReadOnlyMemory2D<T> memory, T dest) {
            var target = memory.Span;
            // The columns form the outer loop, so with duplicate values the match in the lowest
            // column wins, then the lowest row within that column. Example: if dest is at row 0
            // column 2 and at row 1 column 1, the result is row 1 column 1.
            for (var x = 0; x < target.Width; x++) {
                for (var y = 0; y < target.Height; y++) {
                    if (EqualityComparer<T>.Default.Equals(dest, target[y, x])) {
                        return new Position2D(y, x);
                    }
                }
            }

            // Reached when there is no match, including when the memory is empty.
            return Position2D.Invalid;
        }

        /// <summary>
        /// Converts a linear index back into a position, reversing Index under the same three
        /// arguments.
        /// </summary>
        public static Position2D Goto<T>(
            this ReadOnlyMemory2D<T> memory,
            int index,
            TableOrientationPriority priority,
            TableHorizontalOrientation horizontalOrientation,
            TableVerticalOrientation verticalOrientation
        ) {
            // The cell count is taken as a 64-bit value for the bound check below. Because an
            // empty memory has zero cells, every index is rejected before the divisions by width
            // and height.
            var flattenedLength = memory.Span.Length.ToInt64();
            var width = memory.Width;
            var height = memory.Height;
            // Both bounds are checked here, so a negative index or one at or past the cell count
            // returns Invalid. The result is not passed through IsValid.
            if (index < 0 || index >= flattenedLength) return Position2D.Invalid;

            switch (priority) {
                case TableOrientationPriority.HorizontalFirst: {
                        // Row-major order: the quotient by width gives the row and the remainder
                        // gives the column, each mirrored if its orientation runs backwards.
                        // Example, 3 by 4, index 6, LeftToRight and TopToBottom: row 6/4 = 1,
                        // column 6%4 = 2, matching Index.
                        var rowIndex = verticalOrientation == TableVerticalOrientation.TopToBottom
                            ? index / width
                            : height - 1 - index / width;
                        var columnIndex = horizontalOrientation == TableHorizontalOrientation.LeftToRight
                            ? index % width
                            : width - 1 - index % width;
                        return new Position2D(rowIndex, columnIndex);
                    }

                // Column-major order: the quotient by height gives the column and the remainder
                // gives the row. Example, 3 by 4, index 7, LeftToRight and TopToBottom: column 7/3
                // = 2, row 7%3 = 1, matching Index.
                case TableOrientationPriority.VerticalFirst: {
                        var columnIndex = horizontalOrientation == TableHorizontalOrientation.LeftToRight
                            ? index / height
                            : width - 1 - index / height;
                        var rowIndex = verticalOrientation == TableVerticalOrientation.TopToBottom
                            ? index % height
                            : height - 1 - index % height;
                        return new Position2D(rowIndex, columnIndex);
                    }

                // As in Index, an unrecognised priority has no order, so the result is Invalid.
                default:
                    return Position2D.Invalid;
            }
        }
    }
}
