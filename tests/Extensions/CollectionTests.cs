/*
 * Unit checks for the Cydevex collection, table, locking, dictionary, dumping, None and task
 * scheduler helpers; each test builds its own small input and asserts the exact result. The table
 * tests use a 2 × 3 ObservableTable viewed as a read-only 2D memory. The scheduler tests queue
 * work through a TaskFactory bound to a ThreadTaskScheduler.
 */
using System.Collections;
using System.Collections.ObjectModel;
using Cydevex.Extensions.Collections.Bidimensional;
using Cydevex.Extensions.Collections.Dictionary;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions.Collections.Table;
using Cydevex.Extensions.Diagnostics;
using Cydevex.Extensions.Functional;
using Cydevex.Extensions.Threading;
using Cydevex.Extensions.Threading.Tasks;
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
        // The second lambda names the property to watch, so flipping Selected re-runs the filter
        // for that chapter. The result keeps source order, which is why d, inserted at index 0,
        // comes first.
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
        // Six cells; ordering them and mapping each back to its flat index must give 0 to 5 for
        // either orientation set.
        table.EnsureSize(2, 3);
        var memory = table.ToReadOnlyMemory2D();

        var ordered = Position2D.Order(table.All(), priority, horizontal, vertical).ToArray();

        Assert.Equal(Enumerable.Range(0, 6), ordered.Select(p => memory.Index(p, priority, horizontal, vertical)));
        // Left to right and top to bottom, the second cell is Position2D(0, 1).
        if (priority == TableOrientationPriority.HorizontalFirst)
            Assert.Equal(new Position2D(0, 1), ordered[1]);
    }

    [Fact]
    public async Task A_second_holder_waits_even_on_the_thread_the_first_one_locked_from()
    {
        using var locker = new AsyncLocker();
        var first = await locker.LockAsync();

        // The second lock is taken on the same thread as the first and still stays pending, so the
        // lock is not reentrant.
        var second = locker.LockAsync();

        Assert.False(second.IsCompleted);
        // Releasing the first holder lets the second complete, and it is then released too.
        first.Dispose();
        (await second).Dispose();
    }

    [Fact]
    public void Lower_case_cell_names_and_negative_flat_indexes_give_positions_or_Invalid()
    {
        // AB is column 28, which is 27 zero-based, and row 10 is 9; lower case is accepted.
        Assert.Equal((27, 9), ExcelCellPosition.ToExcelPosition("ab10"));

        var table = new ObservableTable();
        table.EnsureSize(2, 3);
        var memory = table.ToReadOnlyMemory2D();
        // A flat index below zero gives Position2D.Invalid instead of a position.
        Assert.Equal(Position2D.Invalid, memory.Goto(-1, TableOrientationPriority.HorizontalFirst, TableHorizontalOrientation.LeftToRight, TableVerticalOrientation.TopToBottom));
    }

    [Fact]
    public void A_pair_with_another_value_is_not_removed_and_observers_hear_equal_keys_and_clear()
    {
        // Keys compare ignoring case, so "A" below is the same key as "a".
        var dictionary = new ObservableDictionary<string, int>(StringComparer.OrdinalIgnoreCase) { ["a"] = 1 };
        var seen = new List<int>();
        // With false the current value 1 is not sent; seen holds only the later 3.
        using var _ = dictionary.ObserveKey("a", false).Subscribe(seen.Add);

        // The key matches but the value 2 does not, so nothing is removed.
        Assert.False(dictionary.Remove(new KeyValuePair<string, int>("a", 2)));
        dictionary["A"] = 3;
        Assert.Equal([3], seen);

        var strings = new ObservableStringKeyDictionary<int> { ["a"] = 1 };
        var last = -1;
        using var __ = strings.ObserveKey("a", false).Subscribe(x => last = x);
        // Clearing sends the observer the default of int, which is 0.
        strings.Clear();
        Assert.Equal(0, last);
    }

    private sealed class Item : IDisposable
    {
        public bool Disposed { get; private set; }
        public void Dispose() => Disposed = true;
    }

    [Fact]
    public void A_source_reset_disposes_only_the_converted_items_that_are_gone()
    {
        var source = new ObservableCollection<int> { 1 };
        using var converted = source.ToConverted(_ => new Item());
        var old = converted[0];
        // Removing the source item disposes the item converted from it.
        source.Clear();
        Assert.True(old.Disposed);

        var kept = new Item();
        var list = new ObservableList<Item> { kept };
        using var same = list.ToConverted(x => x);
        // After the reset the identity converter still maps to kept, so kept is not disposed.
        list.Reset();
        Assert.False(kept.Disposed);
    }

    [Fact]
    public void A_null_item_of_a_non_generic_collection_is_dumped_as_null()
    {
        // The null at index 1 is printed as null under its element type, System.Object.
        Assert.Contains("System.Object 1 = null", ObjectDumper.Dump<object>(new ArrayList { "a", null }));
    }

    [Fact]
    public void None_values_are_equal_and_find_each_other_as_keys()
    {
        var none = None.Default;

        // A new None, a boxed None and both operators all agree, and the HashSet finds one None by
        // another.
        Assert.True(none.Equals(new None()));
        Assert.True(none.Equals((object)None.Default));
        Assert.True(none == None.Default);
        Assert.False(none != new None());
        Assert.Contains(new None(), new HashSet<None> { none });
    }

    [Fact]
    public async Task A_faulting_task_leaves_the_scheduler_running_the_next_one()
    {
        using var scheduler = new ThreadTaskScheduler();
        var factory = new TaskFactory(scheduler);

        // The exception stays in the faulting task, and the scheduler goes on to run the next one.
        var faulting = factory.StartNew(() => throw new InvalidOperationException());

        await Assert.ThrowsAsync<InvalidOperationException>(() => faulting);
        Assert.Equal(1, await factory.StartNew(() => 1));
    }

    [Fact]
    public async Task Tasks_queued_after_a_faulting_one_still_run_when_the_scheduler_is_disposed()
    {
        var scheduler = new ThreadTaskScheduler();
        var factory = new TaskFactory(scheduler);
        using var started = new ManualResetEventSlim();
        using var gate = new ManualResetEventSlim();
        // started.Wait makes sure the first task is running before the other two are queued; that
        // task then blocks on gate.
        var first = factory.StartNew(() => { started.Set(); gate.Wait(); });
        started.Wait();
        var faulting = factory.StartNew(() => throw new InvalidOperationException());
        var last = factory.StartNew(() => 1);

        // Dispose starts on another thread while the first task is still blocked; the gate opens
        // only once Quite reads true.
        var disposing = Task.Run(scheduler.Dispose);
        SpinWait.SpinUntil(() => scheduler.Quite);
        gate.Set();
        await disposing;

        // After disposal every task has finished: the first normally, the second with its
        // exception and the last with the value 1.
        await first;
        await Assert.ThrowsAsync<InvalidOperationException>(() => faulting);
        Assert.Equal(1, await last);
    }
}
