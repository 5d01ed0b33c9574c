/*
 * Backs a Prism dialog in which the user picks a CSV save path and language tags. The constructor
 * builds reactive properties from the given AzureTranslationLanguage and registers every
 * subscription and command in _d, so Dispose releases them together. Continue becomes executable
 * once a path exists and two or more tags are selected. Its handler stores a TableDialogResult and
 * raises RequestClose with OK. Cancel clears Result and raises RequestClose with Cancel, and
 * callers read Result after the dialog closes.
 */
using System.Collections;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;

using Microsoft.Extensions.Logging;

using Ookii.Dialogs.Wpf;

using Prism.Services.Dialogs;

using Reactive.Bindings;
using Reactive.Bindings.Extensions;

using Cydevex.Extensions;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Location;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Reactive;
using Cydevex.Extensions.WPF.Dialogs;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Translators.Azure.Language;

namespace Cydevex.JukeDoX4.Translation.Azure.Dictionary
{
    [Disposable(nameof(_d))]
    [Logging(nameof(StaticLogger), nameof(_logger))]
    public sealed class TranslationTableViewModel : IDialogAware, IDisposable
    {
        public string Title { get; } = "翻訳辞書";
    
        public TranslationTableViewModel(AzureTranslationLanguage language)
        {
            Language = language;
    
            // Source languages are the current target languages with KnownLanguageTags.All placed
            // first, so [en, fr] becomes [All, en, fr]; the seed is computed from the current
            // list, so the property is filled before any change arrives.
            TranslateFromLanguages = TranslateToLanguages.Select(x => x.StartWith(KnownLanguageTags.All).ToArray())
                                                         .ToReadOnlyReactivePropertySlim(Language.TranslateToLanguages.Value.StartWith(KnownLanguageTags.All).ToArray(), ReactivePropertyMode.Default)
                                                         .AddTo(_d);
    
            var file = Directories.UserDesktop;
            // The default path is a CSV in the user's desktop folder whose name carries the
            // current time to the minute.
            SaveFile         = new ReactivePropertySlim<string>((string)file.GetFile($"翻訳辞書一括登録{DateTime.Now:yyyyMMddHHmm}.csv")).AddTo(_d);
            Languages        = new ReactivePropertySlim<IList>(Array.Empty<LanguageTag>()).AddTo(_d);
            // Languages is an untyped IList; OfType keeps only LanguageTag items, so three items
            // of which one is not a tag give a count of two.
            InnerLanguages   = Languages.Select(x => x.OfType<LanguageTag>().ToReadOnlyList())
                                        .ToReadOnlyReactivePropertySlim<IReadOnlyList<LanguageTag>>(Array.Empty<LanguageTag>(), ReactivePropertyMode.Default)
                                        .AddTo(_d);
            SelectFile = new ReactiveCommand().WithSubscribe(SelectSaveFile).AddTo(_d);
            // Continue is driven by two conditions passed to Observables.AllTrue: a non-null save
            // path and at least two entries in InnerLanguages.
            Continue   = Observables.AllTrue(new[]
                                             {
                                                 SaveFile.Select(x => x is not null),
                                                 InnerLanguages.Select(x => x.Count >= 2),
                                             })
                                    .ToReactiveCommand()
                                    .WithSubscribe(OnContinue)
                                    .AddTo(_d);
            
            Cancel     = new ReactiveCommand().WithSubscribe(OnCancel).AddTo(_d);
        }

        public AzureTranslationLanguage Language { get; }
    
        public IReadOnlyReactiveProperty<IReadOnlyList<LanguageTag>> TranslateFromLanguages { get; }

        public IReadOnlyReactiveProperty<IReadOnlyList<LanguageTag>> TranslateToLanguages => Language.TranslateToLanguages;
    
        public ReactiveCommand SelectFile { get; }
    
        public ReactiveCommand Continue { get; }
    
        public ReactiveCommand Cancel { get; }

        public ReactivePropertySlim<string> SaveFile { get; }
    
        public ReactivePropertySlim<IList> Languages { get; }

        public ReadOnlyReactivePropertySlim<IReadOnlyList<LanguageTag>> InnerLanguages { get; }
        
        public TableDialogResult? Result { get; private set; }
        
        public bool CanCloseDialog() => true;

        public void OnDialogClosed() { }

        public void OnDialogOpened(IDialogParameters parameters) { }

        public event Action<IDialogResult?>? RequestClose;

        private void OnContinue()
        {
            // Result is reset first, so if the checks below fail the dialog still closes with OK
            // but Result stays null; callers should check it.
            Result = null;

            if (SaveFile.Value is {} file)
            {
                var languages = InnerLanguages.Value;
                if (languages is { Count: >= 2 })
                {
                    Result = new((FilePath)file, languages);
                }
            }
            
            OnRequestClose(new DialogResult(ButtonResult.OK));
        }

        private void OnCancel()
        {
            // Cleared so a caller never sees a result left by an earlier Continue.
            Result = null;

            OnRequestClose(new DialogResult(ButtonResult.Cancel));
        }

        private void SelectSaveFile()
        {
            var file = WpfFileDialog.ShowSaveFileDialog(dialog =>
                                                        {
                                                            dialog.Title = "翻訳辞書一括登録ファイル";
                                                            dialog.Filter = "翻訳辞書一括登録ファイル (*.csv)|*.csv";
                                                            // Proposes the current path with its extension
                                                            // forced to .csv, or a fresh timestamped name when
                                                            // SaveFile is null.
                                                            dialog.FileName = (string)(SaveFile.Value?.AsFilePath().ChangeExtension(".csv") ?? (FilePath)$"翻訳辞書一括登録{DateTime.Now:yyyyMMddHHmm}.csv");
                                                            dialog.AddExtension = true;
                                                        });

            // A null return leaves the previous SaveFile value in place.
            if (file is null)
            {
                return;
            }

            SaveFile.Value = (string)new FilePath(file);
        }
    
        /// <summary>
        /// Raises RequestClose, which Prism's dialog service uses to close the window; nothing
        /// happens when no handler is attached.
        /// </summary>
        private void OnRequestClose(IDialogResult? obj) => RequestClose?.Invoke(obj);

        #region Dispose

        [IgnoreDataMember]
        private bool disposedValue;

        public void Dispose()
        {
            // このコードを変更しないでください。クリーンアップ コードを 'Dispose(bool disposing)' メソッドに記述します。
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // Stops the cleanup from running twice when Dispose is called more than once.
            if (disposedValue)
            {
                return;
            }

            // _d is disposed only on an explicit Dispose; the finalizer passes false and skips it.
            if (disposing)
            {
                _d.Dispose();
            }
            disposedValue = true;
        }

        // 'Dispose(bool disposing)' にアンマネージ リソースを解放するコードが含まれる場合にのみ、ファイナライザーをオーバーライドします。
        ~TranslationTableViewModel() => Dispose(disposing: false);

        /// <summary>
        /// Collects each subscription and command created in the constructor through AddTo, so one
        /// Dispose call releases them all.
        /// </summary>
        [IgnoreDataMember]
        private readonly CompositeDisposable _d = new();

        #endregion

        #region Logging

        /// <summary>
        /// ロガー
        /// </summary>
        [IgnoreDataMember]
        private readonly ILogger<TranslationTableViewModel> _logger = LogManager.CreateLogger<TranslationTableViewModel>();
        
        /// <summary>
        /// ロガー(静的メンバー用)
        /// </summary>
        [IgnoreDataMember]
        private static readonly ILogger StaticLogger = LogManager.CreateLogger(nameof(TranslationTableViewModel));

        #endregion
    }
}
