/*
 * Pairs a word with a symbol string and an optional narrator, keyed by the word alone. It flattens
 * itself into a string map, and counts as valid when Word is non-empty and
 * HitVoiceSymbolHelper.Validate reports nothing for Sym.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Cydevex.Extensions.DataStore;
using Cydevex.Extensions.Text;

namespace Cydevex.Voices.HitVoice.Symbol;

public sealed record HitVoiceSymEntry(string Word, string Sym, string? Narrator = null)
    : IDataStoreItem, Dictionary.Import.IImportableDictionaryEntry
{
    public HitVoiceSymEntry() : this("", "", null) { }
    public HitVoiceSymEntry(string word) : this(word, "", null) { }

    /// <summary>
    /// Sym and Narrator are not part of the key, so two entries that differ only in those share a
    /// key.
    /// </summary>
    public object[] GetKey() => [Word];

    public IReadOnlyDictionary<string,string> ToIntermediate()
    {
        var result = new Dictionary<string, string>
        {
            {"Word", Word},
            {"Sym", Sym}
        };

        // A null Narrator leaves out the "Narrator" key entirely, so readers of the map must treat
        // it as optional.
        if (Narrator is { })
        {
            result.Add("Narrator", Narrator);
        }
        
        return result;
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// A null property name tells listeners that every property may have changed.
    /// </summary>
    public void RaisePropertyChanged() => OnPropertyChanged(new PropertyChangedEventArgs(null));

    public bool IsValidate() => Word.IsNotNullOrEmpty() && !HitVoiceSymbolHelper.Validate(Sym).Any();

    private void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        PropertyChanged?.Invoke(this, e);
    }
}
