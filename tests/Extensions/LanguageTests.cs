/*
 * Checks language-code lookups against the shared Iso639 instances, compares parsed tags by value
 * and hash, and round-trips a tag through System.Text.Json.
 */
using System.Text.Json;
using Cydevex.Extensions.Languages;

namespace JukeDoX4.Tests.Extensions;

public sealed class LanguageTests
{
    [Fact]
    public void Languages_are_found_by_three_letter_codes_and_tags_with_a_script()
    {
        // Assert.Same requires Find to return the shared instance itself, not an equal copy, even
        // when the tag carries a script subtag.
        Assert.Same(Iso639.zh, Iso639.Find("zh-Hans", ""));
        Assert.Same(Iso639.es, Iso639.Find("spa", ""));
        Assert.Same(Iso639.es, LanguageTag.Parse("spa").Language);
        Assert.Equal("フィリピン語", Iso639.fil.Name);
    }

    [Fact]
    public void An_unknown_language_subtag_is_not_taken_for_a_code_it_contains()
    {
        // The parsed code must stay the full three-letter subtag rather than a shorter known code
        // found inside it.
        Assert.Equal("gsw", LanguageTag.Parse("gsw-CH").Language.Code);
    }

    [Fact]
    public void Equal_chinese_tags_hash_alike()
    {
        Assert.Single(new HashSet<LanguageTag> { LanguageTag.Parse("zh"), LanguageTag.Parse("zh-CN") });
    }

    [Fact]
    public void A_tag_without_original_text_round_trips_through_json()
    {
        // Original is passed as null, so after the JSON round trip it must come back as null and
        // not as an empty string.
        var tag = new LanguageTag(null!, Iso639.ja, null, null);

        var back = JsonSerializer.Deserialize<LanguageTag>(JsonSerializer.Serialize(tag))!;

        Assert.Equal(tag, back);
        Assert.Null(back.Original);
    }
}
