/*
 * Checks the text search helpers over StringSegment: reverse search over a whole string, runs of
 * line breaks, empty and default segments, zero-length regex matches, culture-aware matches longer
 * than their pattern, and the leave order of a tree walk that keeps its stacks in caller-supplied
 * state.
 */
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.Text;
using Cydevex.Extensions.Text.TextFinders;
using Cydevex.Extensions.TreeWalker;

namespace JukeDoX4.Tests.Extensions;

public sealed class TextFinderTests
{
    [Fact]
    public void All_matches_are_found_backwards_over_the_whole_string()
    {
        // Searching "abab" backwards over the range from 0 to 4 yields the match at 2 and then the
        // one at 0.
        Assert.Equal(new[] { 2, 0 }, "abab".AllIndexOfReverse("ab", 0, 4, StringComparison.Ordinal));
    }

    [Fact]
    public void Runs_of_line_breaks_at_either_end_are_found()
    {
        var finder = new ContinuedNewLineFinder();

        // In "a\n\n" the run starts at 1 and covers both breaks, so the expected length is 2, not
        // 1.
        Assert.True(finder.Find(new StringSegment("a\n\n"), out var found));
        Assert.Equal((1, 2), (found.Offset, found.Length));
        Assert.True(finder.FindLast(new StringSegment("\n\na"), out found));
        Assert.Equal((0, 2), (found.Offset, found.Length));
    }

    [Fact]
    public void An_empty_segment_neither_starts_nor_ends_with_a_line_break()
    {
        // The segment starts at offset 2, the end of "a\n", and has length 0, so the break in the
        // buffer lies outside it.
        var empty = new StringSegment("a\n", 2, 0);

        Assert.False(new NewLineFinder().StartsWith(empty, out _));
        Assert.False(new NewLineFinder().EndsWith(empty, out _));
        // A default StringSegment has no buffer, and Contains must return false instead of
        // failing.
        Assert.False(default(StringSegment).Contains("a", StringComparison.Ordinal));
    }

    [Fact]
    public void Zero_length_matches_are_found_once_and_tokens_cover_the_text()
    {
        // The lookahead matches an empty string just before each "b".
        ITextFinder finder = new RegexTextFinder("(?=b)");

        // The empty matches at 1 and 3 in "abab" are each reported once, so the search must
        // advance past a zero-length match.
        Assert.Equal(new[] { 1, 3 }, finder.FindAll(new StringSegment("abab")).Select(x => x.Offset));
        // The tokens, separators included, must concatenate back to the input even when the
        // separators are empty.
        Assert.Equal("abab", string.Concat(finder.Tokenize(new StringSegment("abab"), false).Select(x => x.StringSegment.Value)));
    }

    [Fact]
    public void Culture_aware_matches_cover_the_matched_text()
    {
        // A soft hyphen is ignored by culture-aware comparison, so "ab" matches three characters.
        var text = new StringSegment("xa\u00ADb");

        Assert.True(new StringTextFinder("ab").Find(text, out var found, out _));
        Assert.Equal("a\u00ADb", found.Value);
        // The search from the end, the converting finder and the list finder must all report the
        // same three-character span.
        Assert.True(new ConvertTextFinder<string>("ab", x => x).FindLast(text, out found, out _));
        Assert.Equal("a\u00ADb", found.Value);
        Assert.True(new StringListTextFinder(new[] { "ab" }).Find(text, out found, out _));
        Assert.Equal("a\u00ADb", found.Value);
    }

    private sealed record Node(string Name, Node[] Children);

    /// <summary>
    /// The walker keeps its pending nodes and leave memos in this state, so the test can read the
    /// leave order from it afterwards.
    /// </summary>
    private sealed class State : IWalkerState<Node>
    {
        public Stack<Node> Stack { get; } = new();
        public Stack<WalkerLeaveMemo<Node>> LeaveStack { get; } = new();
        public List<string> Left { get; } = new();
    }

    private sealed class Action : IWalkerAction<Node, State>
    {
        /// <summary>
        /// The children returned here are the nodes the walker visits next under this node.
        /// </summary>
        public IEnumerable<Node> OnEnter(Node target, State state) => target.Children;
        public void OnLeave(Node target, State state) => state.Left.Add(target.Name);
    }

    [Fact]
    public void A_parent_is_left_after_all_its_equal_valued_children()
    {
        // Array.Empty returns one cached array, so the two "x" records are equal by value, and the
        // parent must still be left only after both of them.
        var root = new Node("r", new[] { new Node("x", Array.Empty<Node>()), new Node("x", Array.Empty<Node>()) });

        var state = TreeWalker<Node, State, Action>.Start(root, new State(), new Action());

        Assert.Equal(new[] { "x", "x", "r" }, state.Left);
    }
}
