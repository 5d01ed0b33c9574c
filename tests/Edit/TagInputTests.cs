/*
 * Checks the tag lock and the tag registry under a grade the test sets. At Grade.Debug the SVS tag
 * is offered for input, and choosing one of its values raises TagInput with that value's input
 * text. At Grade.Free tags are ignored and none is offered, until the grade changes to one that
 * has the tag function.
 */
using Cydevex.Extensions.Authentication;
using Cydevex.Extensions.Text.Tags;
using Cydevex.JukeDoX4.Authentication.Types;
using Cydevex.JukeDoX4.Tags;
using Cydevex.Voices.Tags;
using Reactive.Bindings;

namespace JukeDoX4.Tests.Edit;

public sealed class TagInputTests
{
    /// <summary>
    /// The grade the test runs under, behind the tag lock's check.
    /// </summary>
    private sealed class GradeProvider(Grade grade) : IProductGradeProvider<Grade>
    {
        /// <summary>
        /// The grade is settable, so a test can change it after the lock is built, and the lock
        /// sees the change through ProductGrade.
        /// </summary>
        public ReactivePropertySlim<Grade> Current { get; } = new(grade);

        public IReadOnlyReactiveProperty<Grade> ProductGrade => Current;
    }

    [Fact]
    public void A_tag_value_chosen_in_the_tag_input_is_sent_to_the_editor_as_its_input_text()
    {
        using var functionLock = new TagFunctionLock(new GradeProvider(Grade.Debug));
        var registry = new TagRegistry([new TagSVS()], functionLock);
        var input = new TagInputService();
        string? inserted = null;
        input.TagInput += (_, e) => inserted = e.TagValue.Input;

        var tag = Assert.Single(registry.InputAllowedTags);
        // The value at index 10 of the SVS tag gives the input text "<SVS10>".
        using var value = new TagValueViewModel(tag, tag.Values.Value[10], input);
        value.Command.Execute();

        Assert.Equal("<SVS10>", inserted);
    }

    [Fact]
    public void Tags_are_ignored_and_offered_for_no_input_until_the_grade_has_the_tag_function()
    {
        var grade = new GradeProvider(Grade.Free);
        using var functionLock = new TagFunctionLock(grade);
        var registry = new TagRegistry([new TagSVS()], functionLock);

        Assert.True(functionLock.IgnoreTag.Value);
        Assert.Empty(registry.InputAllowedTags);

        grade.Current.Value = Grade.Debug;

        Assert.False(functionLock.IgnoreTag.Value);
        // Changing the grade updates both the lock and the registry's list without rebuilding
        // either.
        Assert.Single(registry.InputAllowedTags);
    }
}
