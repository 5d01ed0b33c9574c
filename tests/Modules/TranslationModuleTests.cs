/*
 * Reads texts with a translate tag through a full reading pipeline in a DryIoc container: the tag
 * registry and tokenizer split the text, the translate token handler calls the Azure translator
 * against a local AzureTranslatorServer, and a recording handler at the end stores each text it is
 * given with the state's language. Start builds one such container per call with its own setting
 * and dictionary files and a fixed grade, registers a cloud profile aimed at the server, and waits
 * for the translator to be ready when the grade allows translation. Every container is kept so
 * Dispose can dispose its translator before the server and directory go.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Prism.DryIoc;
using Prism.Ioc;
using Reactive.Bindings;
using TranslatorStandIn;
using Cydevex.Extensions.Authentication;
using Cydevex.Extensions.Ioc;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Location;
using Cydevex.Extensions.Options;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.WPF.Prism.Ioc;
using Cydevex.JukeDoX.Translation;
using Cydevex.JukeDoX4.Edit.TextEditor.Chapter;
using Cydevex.JukeDoX4.Authentication.Types;
using Cydevex.JukeDoX4.Translation.Azure;
using Cydevex.JukeDoX4.Translation.Azure.Editor;
using Cydevex.JukeDoX4.Translation.Azure.Playback;
using Cydevex.JukeDoX4.Translation.Azure.Setting;
using Cydevex.Translators;
using Cydevex.Translators.Azure;
using Cydevex.Translators.Azure.Dictionary;
using Cydevex.Translators.Azure.Language;
using Cydevex.Translators.Azure.Profiles;
using Cydevex.Translators.Azure.Profiles.Normal;
using Cydevex.Translators.Azure.Settings;
using Cydevex.Translators.Azure.Translation;
using Cydevex.Translators.Tags;
using Cydevex.Voices;
using Cydevex.Voices.Playback;
using Cydevex.Voices.Setting;
using Cydevex.Voices.TokenHandlers;
using ICSharpCode.AvalonEdit.Editing;
using JukeDoX4.Tests.FileList;

namespace JukeDoX4.Tests.Modules;

/// <summary>
/// Reading a text with a translate tag: the Azure translation module's tag, token handler, target
/// provider and lock over the translator of Cydevex.Translators.Azure and the Azure Translator stand-in. The engine at the
/// end of the reading records what it is asked to say, in which language.
/// </summary>
public sealed class TranslationModuleTests : IDisposable
{
    /// <summary>
    /// The same key starts the server and, encrypted, goes into the profile, so the translator's
    /// requests authenticate against it.
    /// </summary>
    private const string Key = "translate-tag-key";
    private readonly string _dir = Directory.CreateTempSubdirectory("jukedox4-translation-").FullName;
    private readonly AzureTranslatorServer _server = new(Key);
    private readonly List<DryIocContainerExtension> _containers = [];

    /// <summary>
    /// The server is started per test instance and disposed in Dispose.
    /// </summary>
    public TranslationModuleTests() => _server.Start();

    public void Dispose()
    {
        _server.Dispose();
        foreach (var container in _containers) container.Resolve<AzureTranslator>().Dispose();
        Directory.Delete(_dir, true);
    }

    /// <summary>
    /// The grade is fixed for the container's lifetime; these tests never change it.
    /// </summary>
    private sealed class Grades(Grade grade) : IProductGradeProvider<Grade>
    {
        public IReadOnlyReactiveProperty<Grade> ProductGrade { get; } = new ReactivePropertySlim<Grade>(grade);
    }

    /// <summary>
    /// Records each text it reads with the language of the reading state.
    /// </summary>
    private sealed class RecordingHandler : IAudioTokenHandler
    {
        public List<(string Text, string? Language)> Read { get; } = [];

        /// <summary>
        /// All tokens get the same priority from this handler; the tag's handler is what takes the
        /// translate passage.
        /// </summary>
        public int GetPriority(ReadingToken token, TokenHandlerState state) => 0;

        public void UpdateState(ReadingToken token, TokenHandlerState state)
        {
        }

        /// <summary>
        /// Only one token is claimed per call, so each plain text token is recorded as its own
        /// entry.
        /// </summary>
        public ReadOnlyMemory<ReadingToken> GetRange(ReadOnlyMemory<ReadingToken> sourceMemory, TokenHandlerState state) => sourceMemory[..1];

        public async IAsyncEnumerable<IAudioData> Handle(ReadOnlyMemory<ReadingToken> source, TokenHandlerState state, [EnumeratorCancellation] CancellationToken cancellationToken)
        {
            await Task.Yield();
            // Tag tokens are skipped, so only spoken text is recorded; the language comes from the
            // state the translate handler set.
            foreach (var token in source.ToArray().Where(x => x.InnerToken is not ITagToken))
                Read.Add((token.StringSegment.ToString(), state.GetLanguage()?.Value));
            yield break;
        }
    }

    private async Task<DryIocContainerExtension> Start(Grade grade, Cydevex.Documents.Editor.ITextDocumentContext? text = null)
    {
        // The file index is taken before the container is added, and the dictionary index below
        // after it, so the first call uses "setting0.json" and "dictionary1.sqlite3".
        var registry = new JsonSettingRegistry(Path.Combine(_dir, $"setting{_containers.Count}.json"), new JsonSerializerOptions());
        var container = new DryIocContainerExtension();
        container.ServiceCollection(services =>
        {
            services.AddSingleton(registry);
            services.AddSingleton<IProductGradeProvider<Grade>>(new Grades(grade));
            services.AddSingleton<ITagFunctionLock, DefaultTagFunctionLock>();
            services.AddJsonOption<VoiceOption, VoiceOptionOwner>();
            services.AddJsonOption<AzureTranslatorSetting, AzureTranslatorSettingOwner>();
            services.AddSingleton(new AzureTranslatorCloudProfilesSaveOptions(registry, "Profiles"));
            services.AddSingleton<AzureTranslatorCloudProfiles>();
            services.AddSingleton<AzureTranslationDataStoreCache>();
            services.AddSingleton<TranslationTextProcessor>();
            services.AddSingletonMany<AzureTranslationFunctionLock, IAzureTranslationFunctionLock>();
            services.AddSingletonMany<AzureTranslator, ITranslator>();
            services.AddSingletonMany<AzureTranslationLanguage, ITranslationLanguage>();
            services.AddSingleton<CompositeVoiceRegistry>();
            services.AddSingleton<ITranslateTargetProvider, TranslateTargetProvider>();
            services.AddSingletonMany<TranslateTag, ITag>();
            services.AddSingleton<ITagRegistry, TagRegistry>();
            services.AddSingleton<ReadingTokenizer>();
            services.AddSingletonMany<TranslateTokenHandler, ITokenHandler>();
            // ReadAsync resolves RecordingHandler from the container to read what it recorded
            // during the run.
            services.AddSingletonMany<RecordingHandler, ITokenHandler>();
            services.AddSingleton<ITokenHandlerRegistry, TokenHandlerRegistry>();
            services.AddSingleton<ReadingBuilder>();
            // The text document context is registered only when a test supplies one, for the
            // editor translation service.
            if (text is not null) services.AddSingleton(text);
            services.AddSingleton<ITextEditorTranslationService, TextEditorTranslationService>();
        });
        _containers.Add(container);

        container.Resolve<AzureTranslatorSettingOwner>().CurrentValue = container.Resolve<AzureTranslatorSettingOwner>().CurrentValue with
        {
            Dictionary = new SpecialPath(SpecialDirectory.None, Path.Combine(_dir, $"dictionary{_containers.Count}.sqlite3"))
        };
        var profiles = container.Resolve<AzureTranslatorCloudProfiles>();
        var profile = new NormalAzureTranslatorCloudProfile("stand-in", "global", _server.AccessTokenEndPoint, _server.LanguagesEndPoint, _server.TranslatorEndPoint, NormalAzureTranslatorCloudProfile.Encrypt(Key), true);
        // The translator is created before the profile is added and selected.
        _ = container.Resolve<AzureTranslator>();
        var language = container.Resolve<AzureTranslationLanguage>();
        profiles.Profiles.Add(profile);
        profiles.SelectedProfile.Value = profile;
        // Up to 200 waits of 50 ms, about 10 seconds, until the target languages are loaded and
        // the translator reports Available; the free-grade test skips the wait.
        if (grade.FunctionTranslationAzure)
        {
            for (var i = 0; i < 200 && (language.TranslateToLanguages.Value.Count == 0 || !container.Resolve<AzureTranslator>().Available.Value); i++) await Task.Delay(50);
        }

        return container;
    }

    private static async Task<List<(string Text, string? Language)>> ReadAsync(DryIocContainerExtension container, string text)
    {
        // Running the reading to its end is what makes the handlers record; the audio items
        // themselves are ignored.
        await foreach (var _ in container.Resolve<ReadingBuilder>().Run(new(text), new TokenHandlerState(), CancellationToken.None))
        {
        }

        return container.Resolve<RecordingHandler>().Read;
    }

    [Fact]
    public async Task A_translate_tag_passage_is_read_translated_in_the_target_language()
    {
        var container = await Start(Grade.Free with { FunctionTranslationAzure = true });

        var read = await ReadAsync(container, "前<翻訳en>こんにちは</翻訳>後");

        // Text before the tag is read with no language set.
        Assert.Equal(("前", (string?)null), read[0]);
        var passage = Assert.Single(read, x => x.Text.Contains("こんにちは"));
        // The passage is checked for the "[en]" marker in the returned text and for being read in
        // "en".
        Assert.Contains("[en]", passage.Text);
        Assert.Equal("en", passage.Language);
        Assert.Equal("後", read[^1].Text);
    }

    [Fact]
    public async Task Under_the_free_grade_the_translation_lock_stays_closed_and_the_passage_is_read_as_it_is()
    {
        var container = await Start(Grade.Free);

        var read = await ReadAsync(container, "前<翻訳en>こんにちは</翻訳>後");

        // With the lock closed, the tag tokens are still dropped but the passage keeps its text
        // and gets no language.
        Assert.False(container.Resolve<AzureTranslationFunctionLock>().Enabled.Value);
        Assert.Equal(["前", "こんにちは", "後"], read.Select(x => x.Text));
        Assert.All(read, x => Assert.Null(x.Language));
    }

    [Fact]
    public async Task The_text_editors_selection_is_replaced_by_its_translation()
    {
        // The selector empties the editor through the dispatcher when it is made; that runs first.
        var chapters = await FileListHost.RunToIdle(() => new FileListHost(_dir).Container.Resolve<ChapterSelector>());
        chapters.UpdateText("前こんにちは後");
        // Only the editor's TextArea creates a selection, and it is a WPF control.
        chapters.Selection.Value = (Selection)typeof(Selection).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, [typeof(int), typeof(int)])!.Invoke([1, 6]);
        // The chapter selector is passed as the text document context, so the translation service
        // edits its document.
        var container = await Start(Grade.Free with { FunctionTranslationAzure = true }, chapters);

        var translate = container.Resolve<ITextEditorTranslationService>().Translate;
        Assert.True(translate.CanExecute.Value);
        translate.Execute();

        // The translation is applied asynchronously, so the test waits for the marker before
        // reading the text.
        await FileListHost.WaitUntil(() => chapters.TextDocument.Text.Contains("[en]"));
        Assert.StartsWith("前", chapters.TextDocument.Text);
        Assert.EndsWith("後", chapters.TextDocument.Text);
        // "前" occurs only at the start, so the selection was replaced rather than the surrounding
        // text being sent too.
        Assert.DoesNotContain("前", chapters.TextDocument.Text[1..]);
    }
}
