/*
 * Backs a sample translation panel with a header label, editable language and two-step options
 * seeded from the current Azure translator settings, source and result text, and a Translate
 * command. The command is enabled only while the source text is non-empty and the translator
 * reports itself available. Running it sends the source text with the chosen target and source
 * languages to the translator and writes the returned text to Result. All reactive properties and
 * the command are collected in _d and released together on Dispose.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using System.Threading;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.WPF.ViewModels;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Translators.Azure.Language;
using Cydevex.Translators.Azure.Settings;
using Cydevex.Translators.Azure.Translation;
using ZLogger;

namespace Cydevex.JukeDoX4.Translation.Azure.Sample;

[Disposable("_d")]
[Logging("StaticLogger", "_logger")]
public sealed partial class TranslateControlViewModel : BindableBase, IHeaderItemAware
{
    [IgnoreDataMember]
    private bool disposedValue;

    public string Header { get; } = "AzureAI翻訳";

    [IgnoreDataMember]
    private readonly ILogger<TranslateControlViewModel> _logger = LogManager.CreateLogger<TranslateControlViewModel>();

    [IgnoreDataMember]
    private readonly CompositeDisposable _d = [];

    public TranslateControlViewModel(AzureTranslator translator, AzureTranslationLanguage language, IOptionsMonitor<AzureTranslatorSetting> azureTranslatorSettingOwner)
    {
        Translator = translator;
        Language = language;

        // Settings are read once from CurrentValue, so later changes to the options are not copied
        // into these properties.
        TranslateFrom = new ReactivePropertySlim<Extensions.Languages.LanguageTag>(azureTranslatorSettingOwner.CurrentValue.TranslateFrom).AddTo(_d);
        TranslateTo = new ReactivePropertySlim<Extensions.Languages.LanguageTag>(azureTranslatorSettingOwner.CurrentValue.TranslateTo).AddTo(_d);
        UseTwoStepTranslation = new ReactivePropertySlim<bool>(azureTranslatorSettingOwner.CurrentValue.UseTwoStepTranslation).AddTo(_d);
        TwoStepTranslationLanguage = new ReactivePropertySlim<Extensions.Languages.LanguageTag>(azureTranslatorSettingOwner.CurrentValue.TwoStepTranslationLanguage).AddTo(_d);

        // Starting from empty strings keeps the command disabled at first, because the length
        // check needs at least one character.
        Source = new ReactivePropertySlim<string>("").AddTo(_d);
        Result = new ReactivePropertySlim<string>("").AddTo(_d);

        // CombineLatestValuesAreAllTrue yields true only when both the latest length check and the
        // latest availability are true; typing "a" while Available is false leaves the command
        // disabled until Available turns true.
        Translate = new IObservable<bool>[]
        {
            Source.Select(x => 0 < x.Length),
            Translator.Available,
        }
        .CombineLatestValuesAreAllTrue()
        .ToReactiveCommand()
        .WithSubscribe(OnTranslate)
        .AddTo(_d);
    }

    public AzureTranslator Translator { get; }
    public AzureTranslationLanguage Language { get; }

    public IReadOnlyReactiveProperty<bool> Available => Translator.Available;
    public ReactivePropertySlim<Extensions.Languages.LanguageTag> TranslateFrom { get; }
    public ReactivePropertySlim<Extensions.Languages.LanguageTag> TranslateTo { get; }
    public ReactivePropertySlim<bool> UseTwoStepTranslation { get; }
    public ReactivePropertySlim<Extensions.Languages.LanguageTag> TwoStepTranslationLanguage { get; }
    public ReactivePropertySlim<string> Source { get; }
    public ReactivePropertySlim<string> Result { get; }

    public ReactiveCommand Translate { get; }

    private async void OnTranslate()
    {
        // Values are captured at execution time, so edits made while the await is pending do not
        // change this request.
        var source = Source.Value;
        var to = TranslateTo.Value;
        var from = TranslateFrom.Value;

        _logger.OnTrace()?.ZLogTrace($"翻訳開始", new { source, to, from });

        // CancellationToken.None means this request cannot be cancelled from here, and Result is
        // overwritten with whatever text comes back.
        var translated = await Translator.Translate(source, to, from, CancellationToken.None);
        Result.Value = translated;
    }

    #region IDisposable

    public void Dispose()
    {
        // このコードを変更しないでください。クリーンアップ コードを 'Dispose(bool disposing)' メソッドに記述します
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// disposedValue turns repeated calls into no-ops, and _d is disposed only on the explicit path
    /// because the finalizer passes false.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (disposedValue)
        {
            return;
        }

        if (disposing)
        {
            _d.Dispose();
        }

        disposedValue = true;
    }

    ~TranslateControlViewModel()
    {
        // このコードを変更しないでください。クリーンアップ コードを 'Dispose(bool disposing)' メソッドに記述します
        Dispose(disposing: false);
    }

    #endregion
}
