/*
 * Holds the word and reading for one dictionary editor and opens the voice and translation data
 * stores lazily. DictionaryService creates one of these for each navigation and disposes it before
 * creating the next. DisposeAsync closes only the stores that were actually opened.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Reactive.Bindings;
using Cydevex.Extensions.DataStore;
using Cydevex.Translators.Dictionary;
using Cydevex.Voices.Dictionary;

namespace Cydevex.JukeDoX.Dictionary;

/// <summary>
/// 辞書画面ひとつ分の編集文脈。登録する単語と読み、辞書のデータストアを提供する
/// </summary>
public sealed class DictionaryEditorContext : IAsyncDisposable
{
    /// <summary>
    /// Each store context opens the first time the matching data provider's Value is read.
    /// </summary>
    private readonly Lazy<IDataStoreContext> _voiceDictionary;
    private readonly Lazy<IDataStoreContext> _translationDictionary;

    /// <summary>
    /// データストアは初めて使われたときに開く。編集画面は保存しないので、閉じるときに保存する
    /// </summary>
    public DictionaryEditorContext(string? word, string? reading, IServiceProvider serviceProvider)
    {
        // A null input becomes an empty string, so bindings never receive null.
        Word = new ReactivePropertySlim<string>(word ?? "");
        Reading = new ReactivePropertySlim<string>(reading ?? "");
        _voiceDictionary = new(() => serviceProvider.GetRequiredService<IVoiceDictionaryDataStoreProvider>().Open(true));
        _translationDictionary = new(() => serviceProvider.GetRequiredService<ITranslationDictionaryDataStoreProvider>().Open(true));
        // Reading Value here forces the lazy context above to open, then returns its Current
        // store.
        VoiceDictionaryDataProvider = new(() => _voiceDictionary.Value.Current);
        TranslationDictionaryDataProvider = new(() => _translationDictionary.Value.Current);
    }

    /// <summary>
    /// 登録する単語
    /// </summary>
    public IReadOnlyReactiveProperty<string> Word { get; }

    /// <summary>
    /// 単語の読み
    /// </summary>
    public IReadOnlyReactiveProperty<string> Reading { get; }

    /// <summary>
    /// 音声辞書（ミュート辞書、SAPI辞書など）のデータストア
    /// </summary>
    public Lazy<IDataStore> VoiceDictionaryDataProvider { get; }

    /// <summary>
    /// 翻訳辞書のデータストア
    /// </summary>
    public Lazy<IDataStore> TranslationDictionaryDataProvider { get; }

    /// <summary>
    /// 開いたデータストアだけを閉じる
    /// </summary>
    public ValueTask DisposeAsync()
    {
        // Checking IsValueCreated first avoids opening a store only to close it; all the work is
        // synchronous, so a completed task is returned.
        if (_voiceDictionary.IsValueCreated) _voiceDictionary.Value.Dispose();
        if (_translationDictionary.IsValueCreated) _translationDictionary.Value.Dispose();
        return ValueTask.CompletedTask;
    }
}
