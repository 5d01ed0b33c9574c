using Cydevex.Extensions.Collections.Bidimensional;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions.Collections.Table;
using Cydevex.Extensions.Threading;
using CommunityToolkit.HighPerformance;
using Reactive.Bindings;

namespace JukeDoX4.Tests.Extensions;

public sealed class CollectionTests
{
    private sealed record Chapter(string Name)
    {
        public ReactivePropertySlim<bool> Selected { get; } = new();
    }

    [Fact]
    public void The_filtered_list_follows_element_changes_and_source_changes_in_source_order()
    {
        var a = new Chapter("a");
        var b = new Chapter("b");
        var c = new Chapter("c") { Selected = { Value = true } };
        var chapters = new ObservableList<Chapter>([a, b, c]);
        using var selected = chapters.ToDynamicFilteredObservableCollection(x => x.Selected.Value, x => x.Selected);

        a.Selected.Value = true;
        Assert.Equal([a, c], selected);
        c.Selected.Value = false;
        Assert.Equal([a], selected);

        var d = new Chapter("d") { Selected = { Value = true } };
        chapters.Insert(0, d);
        b.Selected.Value = true;
        Assert.Equal([d, a, b], selected);
    }

    [Theory]
    [InlineData(TableOrientationPriority.HorizontalFirst, TableHorizontalOrientation.LeftToRight, TableVerticalOrientation.TopToBottom)]
    [InlineData(TableOrientationPriority.VerticalFirst, TableHorizontalOrientation.RightToLeft, TableVerticalOrientation.BottomToTop)]
    public void Ordered_cells_follow_the_flat_index_of_the_table(TableOrientationPriority priority, TableHorizontalOrientation horizontal, TableVerticalOrientation vertical)
    {
        var table = new ObservableTable();
        table.EnsureSize(2, 3);
        var memory = table.ToReadOnlyMemory2D();

        var ordered = Position2D.Order(table.All(), priority, horizontal, vertical).ToArray();

        Assert.Equal(Enumerable.Range(0, 6), ordered.Select(p => memory.Index(p, priority, horizontal, vertical)));
        if (priority == TableOrientationPriority.HorizontalFirst)
            Assert.Equal(new Position2D(0, 1), ordered[1]);
    }

    [Fact]
    public async Task A_second_holder_waits_even_on_the_thread_the_first_one_locked_from()
    {
        using var locker = new AsyncLocker();
        var first = await locker.LockAsync();

        var second = locker.LockAsync();

        Assert.False(second.IsCompleted);
        first.Dispose();
        (await second).Dispose();
    }
}
