/*
 * A symbol dictionary entry pairing a source word with its symbol text, with an optional narrator.
 * It supplies a key for the data store, a string map for dictionary import, validation, and search
 * matching. It can also raise a change notification for all properties at once.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Cydevex.Extensions.DataStore;
using Cydevex.Extensions.Text;
using Cydevex.Voices.Dictionary.Import;

namespace Cydevex.Voices.HitVoice.Symbol;

public sealed record HitVoiceSymEntry : IDataStoreItem, IImportableDictionaryEntry
{
    public HitVoiceSymEntry()
    {
        Word = "";
        Sym = "";
        Narrator = null;
    }

    public HitVoiceSymEntry(string word)
    {
        Word = word;
        Sym = "";
        Narrator = null;
    }

    public HitVoiceSymEntry(string word, string sym, string? narrator = null)
    {
        Word = word;
        Sym = sym;
        Narrator = narrator;
    }


    /// <summary>
    /// 読み上げる原文
    /// </summary>
    public string Word { get; init; }

    /// <summary>
    /// 記号
    /// </summary>
    public string Sym { get; init; }

    /// <summary>
    /// 誰が読み上げるか
    /// </summary>
    public string? Narrator { get; init; }

    /// <inheritdoc />
    public object[] GetKey()
    {
        // The key holds only Word, so two entries with the same Word but different Sym or Narrator
        // share one key.
        return [Word];
    }

    /// <inheritdoc />
    public IReadOnlyDictionary<string, string> ToIntermediate()
    {
        var dict = new Dictionary<string, string>
        {
            [nameof(Word)] = Word,
            [nameof(Sym)] = Sym,
        };
        // A null Narrator leaves the Narrator key out of the map entirely rather than storing an
        // empty value.
        if (Narrator != null)
        {
            dict.Add(nameof(Narrator), Narrator);
        }

        return dict;
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public void RaisePropertyChanged()
    {
        // A null property name tells listeners that every property may have changed.
        OnPropertyChanged(new PropertyChangedEventArgs(null));
    }

    public bool IsValidate()
    {
        // Both conditions must hold: Word must be non-empty, and
        // HitVoiceSymbolHelper.Validate(Sym) must return an empty result.
        return Word.IsNotNullOrEmpty() && HitVoiceSymbolHelper.Validate(Sym).IsEmpty();
    }

    private void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        PropertyChanged?.Invoke(this, e);
    }

    public bool IsSearchMatch(string x)
    {
        // The query matches when Word or Sym contains it as given or in its ToHankaku or ToZenkaku
        // form. Contains is case-sensitive, and a null query throws.
        var word = Word.Contains(x) || Word.Contains(x.ToHankaku()) || Word.Contains(x.ToZenkaku());
        var sym = Sym.Contains(x) || Sym.Contains(x.ToHankaku()) || Sym.Contains(x.ToZenkaku());
        return word || sym;
    }
}
