/*
 * Tests the reading pipeline. ReadingTokenizer cuts text into tag, URL, mail and sentence tokens,
 * ReadingBuilder hands token ranges to handlers, and TokenHandlerState holds lockable values.
 * NewTokenizer builds a tokenizer with the three voice tags and a registry with no voices. For
 * Run, two small handlers share state under SpeedGuid. SpeedTagHandler stores the value of a
 * TagSVS token, and TextHandler turns each text token into an Audio record that carries the value
 * stored so far.
 */
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Options;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.Text.Tokens;
using Cydevex.Voices;
using Cydevex.Voices.Playback;
using Cydevex.Voices.Setting;
using Cydevex.Voices.Tags;
using Cydevex.Voices.TokenHandlers;
using Microsoft.Extensions.Options;
using NAudio.Wave;
using Reactive.Bindings;

namespace JukeDoX4.Tests.Voices;

public sealed class ReadingTests
{
    /// <summary>
    /// Fixed options: every Get returns the same default VoiceOption, and OnChange registers
    /// nothing.
    /// </summary>
    private sealed class VoiceOptionMonitor : IOptionsMonitor<VoiceOption>
    {
        public VoiceOption CurrentValue { get; } = new();
        public VoiceOption Get(string? name) => CurrentValue;
        public IDisposable? OnChange(Action<VoiceOption, string?> listener) => null;
    }

    private sealed class NoVoices : IVoiceProvider
    {
        public IReadOnlyReactiveProperty<IReadOnlyList<IVoice>> Voices { get; } = new ReactivePropertySlim<IReadOnlyList<IVoice>>([]);
        public IReadOnlyReactiveProperty<IReadOnlyList<LanguageTag>> Languages { get; } = new ReactivePropertySlim<IReadOnlyList<LanguageTag>>([]);
    }

    private static ReadingTokenizer NewTokenizer()
    {
        // An engine with no voices, so the voice-change tag can be parsed with nothing installed.
        var registry = new CompositeVoiceRegistry([new NoVoices()]);
        var tags = new TagRegistry([new TagSvChange(registry), new TagSVS(), new TagSVV()], new DefaultTagFunctionLock());
        return new ReadingTokenizer(tags, new VoiceOptionMonitor());
    }

    [Fact]
    public void Tags_a_url_and_a_mail_address_become_whole_tokens_between_the_text()
    {
        var text = "<SV Haruka>詳しくは https://example.com/a?b=1 を見て<SVS15>、info@example.com まで<SVV80>";

        var tokens = NewTokenizer().TokenizeTag(new ReadingToken(text))
            .SelectMany(ReadingTokenizer.TokenizeUrlPattern)
            .ToArray();

        // Tags, the URL and the mail address come out as whole tokens. The text between them is
        // cut around them, and its spaces are kept.
        Assert.Equal(["<SV Haruka>", "詳しくは ", "https://example.com/a?b=1", " を見て", "<SVS15>", "、", "info@example.com", " まで", "<SVV80>"],
            tokens.Select(x => x.StringSegment.Value));
        // The voice-change tag's value is the text after 'SV', leading space included.
        Assert.Equal(" Haruka", Assert.IsType<TagSvChange.Token>(tokens[0].InnerToken).Value);
        Assert.IsAssignableFrom<IEngineChangeTagToken>(tokens[0].InnerToken);
        Assert.Equal(15, Assert.IsType<TagSVS.Token>(tokens[4].InnerToken).Value);
        Assert.Equal(80, Assert.IsType<TagSVV.Token>(tokens[8].InnerToken).Value);
        // Only the URL and mail tokens are Locked.
        Assert.Equal([false, false, true, false, false, false, true, false, false], tokens.Select(x => x.Locked));
        // Tags and locked tokens may not be tokenized further, so later steps keep them whole.
        Assert.All(tokens.Where(x => x.IsTag || x.Locked), x => Assert.False(x.TokenizeAllowed));
    }

    [Fact]
    public void The_http_step_matches_the_url_and_leaves_the_mail_address_to_the_mail_step()
    {
        var tokens = ReadingTokenizer.TokenizeHttp(new ReadingToken("see http://example.org/x or a@example.org")).ToArray();

        // TokenizeHttp cuts out only the URL. The mail address stays inside ordinary unlocked
        // text, left for the mail step.
        Assert.Equal(["see ", "http://example.org/x", " or a@example.org"], tokens.Select(x => x.StringSegment.Value));
        Assert.True(tokens[1].Locked);
        Assert.False(tokens[2].Locked);
    }

    [Fact]
    public void Mixed_text_is_cut_after_japanese_and_english_line_ends_and_a_tag_stays_whole()
    {
        // Cuts come after the Japanese full stop, after 'Good day. ' with its space, and after '!'
        // with its newline. The dot in '3.14' gives no cut.
        Assert.Equal(["今日は晴れ。", "Good day. ", "Version 3.14 is out!\n", "明日"],
            new ReadingToken("今日は晴れ。Good day. Version 3.14 is out!\n明日").TokenizeEolMultiLang().Select(x => x.StringSegment.Value));
        // TokenizeByNewline keeps the CRLF with the line it ends.
        Assert.Equal(["一行目\r\n", "二行目"], new ReadingToken("一行目\r\n二行目").TokenizeByNewline().Select(x => x.StringSegment.Value));

        var tag = NewTokenizer().TokenizeTag(new ReadingToken("<SVS5>")).Single();
        // A tag token comes back as the same instance, uncut.
        Assert.Same(tag, tag.TokenizeEolMultiLang().Single());
    }

    [Fact]
    public void Japanese_text_split_off_a_tag_is_cut_by_the_japanese_rules()
    {
        var text = NewTokenizer().TokenizeTag(new ReadingToken("<SVS5>今日は晴れ。明日は雨")).Last();

        // The text after the tag is flagged Japanese, so TokenizeByLanguage cuts it after the full
        // stop.
        Assert.True(text.IsJapanese);
        Assert.Equal(["今日は晴れ。", "明日は雨"], text.TokenizeByLanguage().Select(x => x.StringSegment.Value));
    }

    /// <summary>
    /// The key under which SpeedTagHandler writes and TextHandler reads the speed in the shared
    /// state.
    /// </summary>
    private static readonly Guid SpeedGuid = new("7D1C2A50-6B3E-4E6F-9C4B-000000000001");

    private sealed class SpeedTagHandler : ITokenHandler
    {
        /// <summary>
        /// Claims tag tokens at PriorityJust and ignores everything else.
        /// </summary>
        public int GetPriority(ReadingToken token, TokenHandlerState state) => token.IsTag ? TokenHandler.PriorityJust : TokenHandler.PriorityIgnore;

        public void UpdateState(ReadingToken token, TokenHandlerState state)
        {
            if (token.InnerToken is TagSVS.Token speed) state.SetValue<int?>(SpeedGuid, speed.Value);
        }

        /// <summary>
        /// Each range is exactly one token.
        /// </summary>
        public ReadOnlyMemory<ReadingToken> GetRange(ReadOnlyMemory<ReadingToken> sourceMemory, TokenHandlerState state) => sourceMemory[..1];
    }

    private sealed record Audio(IReadOnlyList<ReadingToken> Tokens, int? Speed) : IAudioData
    {
        public IReadOnlyList<ReadingToken> OriginalTokens { get; set; } = Tokens;
        public Task<WaveStream> GetWaveStream(CancellationToken token) => throw new NotSupportedException();
    }

    private sealed class TextHandler : IAudioTokenHandler
    {
        /// <summary>
        /// Claims text tokens at PriorityNormal and tags only at PriorityLowest, so SpeedTagHandler
        /// wins the tags.
        /// </summary>
        public int GetPriority(ReadingToken token, TokenHandlerState state) => token.IsTag ? TokenHandler.PriorityLowest : TokenHandler.PriorityNormal;

        public void UpdateState(ReadingToken token, TokenHandlerState state) { }

        public ReadOnlyMemory<ReadingToken> GetRange(ReadOnlyMemory<ReadingToken> sourceMemory, TokenHandlerState state) => sourceMemory[..1];

        public async IAsyncEnumerable<IAudioData> Handle(ReadOnlyMemory<ReadingToken> source, TokenHandlerState state, [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken)
        {
            // Task.Yield makes the enumeration resume asynchronously before the item is produced.
            await Task.Yield();
            // The speed is read when the text is handled, so it reflects the tags already passed.
            yield return new Audio(source.ToArray(), state.GetValue<int?>(SpeedGuid));
        }
    }

    [Fact]
    public async Task Run_gives_each_range_to_its_best_handler_and_reads_text_with_the_tags_before_it()
    {
        var builder = new ReadingBuilder(NewTokenizer(), new TokenHandlerRegistry([new TextHandler(), new SpeedTagHandler()]));
        var state = new TokenHandlerState();

        // The SVS tag between the two texts splits them into two text ranges.
        var audio = await builder.Run("遅く<SVS15>速く", state, CancellationToken.None).ToArrayAsync();

        Assert.Equal(["遅く", "速く"], audio.Select(x => x.Tokens.Single().StringSegment.Value));
        // The first text comes before any speed tag, so its speed is null; the second gets 15.
        Assert.Equal([null, 15], audio.Select(x => ((Audio)x).Speed));
        // The tag's value stays in the caller's state after Run returns.
        Assert.Equal(15, state.GetValue<int?>(SpeedGuid));
    }

    [Fact]
    public void A_locked_value_keeps_its_value_in_the_clone_until_unlocked()
    {
        var state = new TokenHandlerState();
        state.SetLanguage(KnownLanguageTags.English);
        // The language is locked before cloning, so the clone is locked too and ignores
        // SetLanguage.
        state.LockLanguage();
        var clone = state.Clone();

        clone.SetLanguage(KnownLanguageTags.Japanese);
        Assert.Equal(KnownLanguageTags.English, clone.GetLanguage());

        // LockLanguage(false) unlocks the clone and returns true. The change made on the clone
        // leaves the original state at English.
        Assert.True(clone.LockLanguage(false));
        clone.SetLanguage(KnownLanguageTags.Japanese);
        Assert.Equal(KnownLanguageTags.Japanese, clone.GetLanguage());
        Assert.Equal(KnownLanguageTags.English, state.GetLanguage());
    }
}
