/*
 * Turns table data from a document into recording units. The chosen cells are put in a configured
 * order, blank cells are dropped, each cell's text is optionally cut by splitters, and the
 * resulting pieces are grouped into units. The constructors only fix which tables or cells to use.
 * Split reads those fields and takes one of two paths: over a list of checked tables, or over one
 * table using an explicit cell list, a starting cell, or every cell. Both paths run the same lazy
 * chain of iterators, which share a mutable SplitGroup counter so piece numbering continues across
 * cells and, on the multi-table path, across tables.
 */
using Microsoft.Extensions.Primitives;
using Cydevex.Documents.DataModel;
using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Extensions.Collections;
using Cydevex.Extensions.Collections.Bidimensional;
using Cydevex.Extensions.Collections.Table;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Text;
using Cydevex.JukeDoX.FileList;
using Cydevex.JukeDoX4.Recording.Options;
using Cydevex.JukeDoX4.Recording.Options.Chapter;
using Cydevex.JukeDoX4.Recording.Options.File;
using Cydevex.JukeDoX4.Recording.Options.Splitting;
using Cydevex.JukeDoX4.Recording.Options.Table;

// ReSharper disable PossibleMultipleEnumeration

namespace Cydevex.JukeDoX4.Recording.Sources;

/// <summary>
/// Implements IRecordingSource for table documents; all properties are get-only, and all the work
/// happens lazily when Split is enumerated.
/// </summary>
public sealed class TableRecordingSource : IRecordingSource
    {
        /// <summary>
        /// Always true for this source; IsChapter below is never assigned and so stays false.
        /// </summary>
        public bool IsTable { get; } = true;
        /// <summary>
        /// Multi-table document with no selection: every table chapter becomes the checked list, so
        /// Split walks all tables in document order.
        /// </summary>
        public TableRecordingSource(FileListItem fileListItem, MultiTableDocumentData documentData)
        {
            this.FileListItem = fileListItem;
            this.DocumentData = documentData;
            this.Table = null;
            this.TableIndex = null;
            this.CheckedTable = documentData.TableChapters.ToReadOnlyList();
            this.Positions = null;
            this.FromPosition = null;
            this.DateTime = new RecordingDateTime();
            this.InitialContext = new StringSegment();
        }

        /// <summary>
        /// Single-table document: the document's own chapter becomes the table, and Split uses all
        /// its cells.
        /// </summary>
        public TableRecordingSource(FileListItem fileListItem, SingleTableDocumentData documentData)
        {
            this.FileListItem = fileListItem;
            this.DocumentData = documentData;
            this.Table = documentData.Chapter;
            this.TableIndex = null;
            this.CheckedTable = null;
            this.Positions = null;
            this.FromPosition = null;
            this.DateTime = new RecordingDateTime();
            this.InitialContext = new StringSegment();
        }

        /// <summary>
        /// Multi-table document with an explicit selection; an empty list makes Split return
        /// nothing, because CheckedTable is then skipped and Table is null.
        /// </summary>
        public TableRecordingSource(FileListItem fileListItem, MultiTableDocumentData documentData, IReadOnlyList<TableChapter> checkedChapter)
        {
            this.FileListItem = fileListItem;
            this.DocumentData = documentData;
            this.Table = null;
            this.TableIndex = null;
            this.CheckedTable = checkedChapter;
            this.Positions = null;
            this.FromPosition = null;
            this.DateTime = new RecordingDateTime();
            this.InitialContext = new StringSegment();
        }

        /// <summary>
        /// One table of a multi-table document, using all its cells; TableIndex is recorded here,
        /// but Split takes table numbers from SplitTableCore instead.
        /// </summary>
        public TableRecordingSource(FileListItem fileListItem, MultiTableDocumentData documentData, TableChapter table)
        {
            this.FileListItem = fileListItem;
            this.DocumentData = documentData;
            this.Table = table;
            this.TableIndex = documentData.TableChapters.IndexOf(table);
            this.CheckedTable = null;
            this.Positions = null;
            this.FromPosition = null;
            this.DateTime = new RecordingDateTime();
            this.InitialContext = new StringSegment();
        }

        /// <summary>
        /// Only the listed cells of one table are used; ExtractText still reorders them by the
        /// split parameters and drops blank ones.
        /// </summary>
        public TableRecordingSource(FileListItem fileListItem, MultiTableDocumentData documentData, TableChapter table, IReadOnlyList<Position2D> positions)
        {
            this.FileListItem = fileListItem;
            this.DocumentData = documentData;
            this.Table = table;
            this.TableIndex = documentData.TableChapters.IndexOf(table);
            this.CheckedTable = null;
            this.Positions = positions;
            this.FromPosition = null;
            this.DateTime = new RecordingDateTime();
            this.InitialContext = new StringSegment();
        }

        /// <summary>
        /// Single-table counterpart of the explicit-cells constructor, with no TableIndex.
        /// </summary>
        public TableRecordingSource(FileListItem fileListItem, SingleTableDocumentData documentData, TableChapter table, IReadOnlyList<Position2D> positions)
        {
            this.FileListItem = fileListItem;
            this.DocumentData = documentData;
            this.Table = table;
            this.TableIndex = null;
            this.CheckedTable = null;
            this.Positions = positions;
            this.FromPosition = null;
            this.DateTime = new RecordingDateTime();
            this.InitialContext = new StringSegment();
        }

        /// <summary>
        /// Starts at a given cell: Split orders every cell of the table and keeps the cells from
        /// this position onward.
        /// </summary>
        public TableRecordingSource(FileListItem fileListItem, MultiTableDocumentData documentData, TableChapter table, Position2D position)
        {
            this.FileListItem = fileListItem;
            this.DocumentData = documentData;
            this.Table = table;
            this.TableIndex = documentData.TableChapters.IndexOf(table);
            this.CheckedTable = null;
            this.Positions = null;
            this.FromPosition = position;
            this.DateTime = new RecordingDateTime();
            this.InitialContext = new StringSegment();
        }

        /// <summary>
        /// Single-table counterpart of the start-cell constructor.
        /// </summary>
        public TableRecordingSource(FileListItem fileListItem, SingleTableDocumentData documentData, TableChapter table, Position2D position)
        {
            this.FileListItem = fileListItem;
            this.DocumentData = documentData;
            this.Table = table;
            this.TableIndex = null;
            this.CheckedTable = null;
            this.Positions = null;
            this.FromPosition = position;
            this.DateTime = new RecordingDateTime();
            this.InitialContext = new StringSegment();
        }

        public IDocumentData DocumentData { get; }
        public TableChapter? Table { get; }
        public int? TableIndex { get; }
        /// <summary>
        /// Selects the multi-table path only when non-empty and DocumentData is also
        /// MultiTableDocumentData.
        /// </summary>
        public IReadOnlyList<TableChapter>? CheckedTable { get; }
        public RecordingDateTime DateTime { get; }
        public IReadOnlyList<Position2D>? Positions { get; }
        public Position2D? FromPosition { get; }
        public StringSegment InitialContext { get; }
        public FileListItem FileListItem { get; }
        public DocumentOrigin DocumentOrigin => this.DocumentData.DocumentOrigin;
        public bool IsChapter { get; }

        public IEnumerable<RecordingUnit> Split(RecordingSplitParameter parameter)
        {
            var fileProperty = new RecordingItemFileProperty(this.FileListItem, this.DocumentData);

            // A checked list takes priority over Table; with a single-table document or an empty
            // list, control falls through to the Table check.
            if (this.DocumentData is MultiTableDocumentData multiTableDocumentData && this.CheckedTable is {Count: > 0} checkedTable)
            {
                // The full chapter list is passed so that each table is numbered by its position
                // in the whole document.
                return SplitTables(checkedTable, multiTableDocumentData.TableChapters.ToReadOnlyList(), multiTableDocumentData, this.DateTime, fileProperty, parameter);
            }

            if (this.Table is { } table)
            {
                switch (this.Positions)
                {
                    // Explicit positions take precedence over FromPosition.
                    case { } positions:
                        return SplitTable(table, positions, this.DocumentData, this.DateTime, fileProperty, parameter);
                    case null when this.FromPosition is {} fromPosition:
                        // SkipWhile drops cells until the first one equal to fromPosition. For
                        // example, if the order is p1, p2, p3 and fromPosition is p2, the list is
                        // p2, p3. If no cell matches, the list is empty and no units result.
                        var orderedPositions = Position2D.Order(table.Table.All(), parameter.TableOrientationPriority, parameter.TableHorizontalOrientation, parameter.TableVerticalOrientation).SkipWhile(x => !x.Equals(fromPosition)).ToReadOnlyList();
                        return SplitTable(table, orderedPositions, this.DocumentData, this.DateTime, fileProperty, parameter);
                    default:
                        return SplitTable(table, table.Table.All().ToReadOnlyList(), this.DocumentData, this.DateTime, fileProperty, parameter);
                }
            }

            // Neither a checked list nor a table: an empty sequence, not null.
            return Array.Empty<RecordingUnit>();
        }

        /// <summary>
        /// RecordingUnitの値へ変換
        /// </summary>
        private static IEnumerable<RecordingUnit> SplitTables(IReadOnlyList<TableChapter> selectedTables, IReadOnlyList<TableChapter> allTables, IDocumentData documentData, RecordingDateTime dateTime, RecordingItemFileProperty fileProperty, RecordingSplitParameter parameter)
        {
            // Items are compared pairwise with IsGroup to form groups, and empty groups are
            // dropped. Each group becomes a unit numbered by its group index, and groups that
            // produce no items are removed by OfType.
            return SplitTablesCore(selectedTables, allTables, fileProperty, parameter)
                .GroupContinue((current, prev) => IsGroup(current, prev, parameter))
                .Where(x => x.Any())
                .Select((list, i) => Create(list, i, documentData, dateTime))
                .OfType<RecordingUnit>();
        }

        /// <summary>
        /// RecordingUnitの値へ変換
        /// </summary>
        private static IEnumerable<RecordingUnit> SplitTable(TableChapter table, IReadOnlyList<Position2D> positions, IDocumentData documentData, RecordingDateTime dateTime, RecordingItemFileProperty fileProperty, RecordingSplitParameter parameter)
        {
            // allTables holds only this table, so IndexOf gives 0 and the unit's table number is
            // always 1 on this path, even for a table from a multi-table document.
            return SplitTableCore(table, positions, [table], fileProperty, parameter)
                .GroupContinue((current, prev) => IsGroup(current, prev, parameter))
                .Where(x => x.Any())
                .Select((list, i) => Create(list, i, documentData, dateTime))
                .OfType<RecordingUnit>();
        }

        /// <summary>
        /// Decides whether an item stays with the previous one. Without splitters, All keeps
        /// everything together, PerTable breaks when the table property changes, and PerCell breaks
        /// when the cell property changes. With splitters, every option also demands an equal
        /// SplitGroup number. Because SplitCellTextCore gives each piece a new number, pieces then
        /// land in separate groups.
        /// </summary>
        private static bool IsGroup(TableRecordingItemSource current, TableRecordingItemSource prev, RecordingSplitParameter parameter)
        {
            switch (parameter.TableRecordingSplitOption)
            {
                case TableRecordingSplitOption.All when parameter.EnableSplitter:
                    return current.SplitGroup == prev.SplitGroup;
                case TableRecordingSplitOption.All:
                    return true;
                case TableRecordingSplitOption.PerTable when parameter.EnableSplitter:
                {
                    if (current.TableProperty == prev.TableProperty)
                    {
                        return current.SplitGroup == prev.SplitGroup;
                    }

                    return false;
                }
                case TableRecordingSplitOption.PerTable:
                    return current.TableProperty == prev.TableProperty;
                case TableRecordingSplitOption.PerCell when parameter.EnableSplitter:
                {
                    if (current.TableProperty == prev.TableProperty)
                    {
                         return current.SplitGroup == prev.SplitGroup;
                    }

                    return false;
                }
                case TableRecordingSplitOption.PerCell:
                     return current.CellProperty == prev.CellProperty;
                default:
                    // Any option value not handled above is rejected, with the parameter name as
                    // the message.
                    throw new ArgumentException(nameof(parameter));
            }
        }

        /// <summary>
        /// Builds one unit from a group: blank pieces are discarded first, and the unit's file,
        /// table and cell metadata come from the group's first item.
        /// </summary>
        private static RecordingUnit? Create(IReadOnlyList<TableRecordingItemSource> list, int index, IDocumentData documentData, RecordingDateTime dateTime)
        {
            var items = list.Select(CreateRecordingItem).OfType<RecordingItem>().ToArray();
            if (items.Any())
            {
                // index is the group's position before OfType filters out nulls, so numbering can
                // skip. For example, if the second of three groups is all blank, the units are
                // numbered 1 and 3.
                return new RecordingUnit(items, documentData.DocumentOrigin, documentData.Name.Value, index + 1, dateTime, list[0].FileProperty, null, null, list[0].TableProperty, list[0].CellProperty);
            }

            // Returning null lets the caller's OfType drop this group.
            return null;
        }

        private static IEnumerable<TableRecordingItemSource> SplitTablesCore(IReadOnlyList<TableChapter> selectedTables, IReadOnlyList<TableChapter> allTables, RecordingItemFileProperty fileProperty, RecordingSplitParameter parameter)
        {
            // One counter for all selected tables, so split numbers do not restart for each table.
            var splitGroup = new SplitGroup();
            foreach (var table in selectedTables)
            {
                // Each selected table uses all its cells, and its number comes from its index in
                // allTables.
                foreach (var item in SplitTableCore(table, table.Table.All().ToReadOnlyList(), allTables, fileProperty, parameter, splitGroup))
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// TableRecordingItemSource列挙
        /// </summary>
        private static IEnumerable<TableRecordingItemSource> SplitTableCore(TableChapter table, IReadOnlyList<Position2D> positions, IReadOnlyList<TableChapter> allTables, RecordingItemFileProperty fileProperty, RecordingSplitParameter parameter, SplitGroup? splitGroup = null)
        {
            // A fresh counter when called on its own, as from SplitTable.
            if (splitGroup is null)
            {
                splitGroup = new SplitGroup();
            }

            var tableIndex = allTables.IndexOf(table);
            // Table numbers are 1-based: index 2 in allTables becomes table 3.
            var tableProp = new RecordingItemTableProperty(table, tableIndex + 1);
            foreach (var (position, cell) in ExtractText(table.Table, positions, parameter))
            {
                foreach (var item in SplitCellCore(cell, position, tableProp, fileProperty, parameter, splitGroup))
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// TableRecordingItemSource列挙
        /// </summary>
        private static IEnumerable<TableRecordingItemSource> SplitCellCore(ObservableCell cell, Position2D position, RecordingItemTableProperty tableProp, RecordingItemFileProperty fileProperty, RecordingSplitParameter parameter, SplitGroup? splitGroup = null)
        {
            if (splitGroup is null)
            {
                splitGroup = new SplitGroup();
            }

            // Column and row numbers are 1-based: column index 2 and row index 0 give column 3,
            // row 1.
            var cellProp = new RecordingItemTableCellProperty(position, position.ColumnIndex + 1, position.RowIndex + 1);

            var cellText = cell.TextValue;
            foreach (var item in SplitCellTextCore(cellText, cellProp, tableProp, fileProperty, parameter, splitGroup))
            {
                yield return item;
            }
        }

        /// <summary>
        /// Orders the given positions by the parameter's priority and orientations, then yields
        /// only cells that exist and hold non-blank text.
        /// </summary>
        internal static IEnumerable<(Position2D, ObservableCell)> ExtractText(ObservableTable table, IReadOnlyList<Position2D> positions, RecordingSplitParameter parameter)
        {
            var orderedPositions = Position2D.Order(positions, parameter.TableOrientationPriority, parameter.TableHorizontalOrientation, parameter.TableVerticalOrientation);
            foreach (var position in orderedPositions)
            {
                var cell = table.GetCell(position);
                if (cell is not null && cell.TextValue.IsNotNullOrWhiteSpace())
                {
                    yield return (position, cell);
                }
            }
        }

        private static IEnumerable<TableRecordingItemSource> SplitCellTextCore(string cellText, RecordingItemTableCellProperty cellProp, RecordingItemTableProperty tableProp, RecordingItemFileProperty fileProperty, RecordingSplitParameter parameter, SplitGroup? splitGroup = null)
        {
            if (splitGroup is null)
            {
                splitGroup = new SplitGroup();
            }

            if (parameter.EnableSplitter)
            {
                // Each piece takes the current counter value, and then the counter is incremented.
                // For example, a cell split into two pieces with the counter at 5 gives 5 and 6,
                // and the next cell starts at 7. Only the first piece of a cell is marked first in
                // cell.
                foreach (var (text, index) in RecordingSplitter.SplitText(cellText, parameter.Splitters).WithIndex())
                {
                    // FirstInTable is always passed as false here.
                    yield return new TableRecordingItemSource(text, fileProperty, tableProp, false, cellProp, index == 0, splitGroup.Value);
                    splitGroup.Value++;
                }
            }
            else
            {
                // Without splitters the whole cell is one item, marked first in cell. The counter
                // is left unchanged, so all such items share the same number.
                yield return new TableRecordingItemSource(cellText, fileProperty, tableProp, false, cellProp, true, splitGroup.Value);
            }
        }

        /// <summary>
        /// Returns null for blank pieces. With the constants as written, the flag reduces to
        /// source.FirstInTable or source.FirstInCell. Since SplitCellTextCore always sets
        /// FirstInTable to false, the flag equals FirstInCell.
        /// </summary>
        private static RecordingItem? CreateRecordingItem(TableRecordingItemSource source)
        {
            var segment = source.StringSegment;
            if (segment.IsNullOrWhiteSpace())
            {
                return null;
            }

            const int value = 1;
            const bool firstInCell = true;
            bool firstInTable = value != 0 && source.FirstInTable;
            bool fc = firstInCell && source.FirstInCell;
            return new RecordingItem(source.StringSegment, firstInTable || fc);
        }

        /// <summary>
        /// A reference type, so every iterator given the same instance reads and advances one
        /// counter; each enumeration that creates its own instance starts from 0.
        /// </summary>
        private sealed class SplitGroup
        {
            public int Value { get; set; }
        }

        /// <summary>
        /// One piece of cell text together with its metadata: FirstInTable and FirstInCell feed the
        /// flag in CreateRecordingItem, and SplitGroup feeds IsGroup.
        /// </summary>
        private sealed record TableRecordingItemSource(StringSegment StringSegment, RecordingItemFileProperty FileProperty,
            RecordingItemTableProperty TableProperty, bool FirstInTable,
            RecordingItemTableCellProperty CellProperty, bool FirstInCell,
            int SplitGroup);
    }
