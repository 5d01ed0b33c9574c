using System.ComponentModel;
using Cydevex.Extensions.DataStore;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Text;
using Cydevex.Voices.Dictionary.Import;

namespace Cydevex.Voices.Dictionary.Sapi;

/// <summary>
/// 辞書内部のデータレコード構造
/// </summary>
public sealed record SapiEntry:
    IDataStoreItem,
    IImportableDictionaryEntry
{
    /// <summary>
    /// 既定のコンストラクタ
    /// </summary>
    public SapiEntry()
    {
        Word = "";
        Reading = "";
        // A new entry has an empty word, so IsValidate is false until Word is set.
        Language = KnownLanguageTags.All;
        Narrator = null;
    }

    public SapiEntry(string word, string reading, LanguageTag language, string? narrator = null)
    {
        Word = word;
        Reading = reading;
        Language = language;
        Narrator = narrator;
    }

    /// <summary>
    /// 辞書項目名（カタカナ）
    /// </summary>
    public string Word { get; init; }

    /// <summary>
    /// 読み方（ひらがな）
    /// </summary>
    public string Reading { get; init; }

    /// <summary>
    /// 適用する言語
    /// </summary>
    public LanguageTag Language { get; init; }

    /// <summary>
    /// 適用する話者
    /// </summary>
    public string? Narrator { get; init; }

    /// <summary>
    /// KnownLanguageTags.All and blank tags become "", and "" or whitespace reads back as All.
    /// </summary>
    public string LanguageText
    {
        get => LanguageTagToString(Language);
        init => Language = StringToLanguageTag(value);
    }

    /// <summary>
    /// Narrator is not part of the key, so entries differing only by narrator share one key.
    /// </summary>
    public object[] GetKey() => [Word, Language];

    public IReadOnlyDictionary<string, string> ToIntermediate()
    {
        var ret = new Dictionary<string, string>
        {
            { "Word", Word },
            { "Reading", Reading },
            { "Language", Language.Value },
        };
        // The Narrator key is left out when null, so readers can tell an absent narrator from an
        // empty one.
        if(Narrator != null) ret.Add("Narrator", Narrator);
        return ret;
    }



    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// A null property name tells listeners that every property may have changed.
    /// </summary>
    public void RaisePropertyChanged() => OnPropertyChanged(new PropertyChangedEventArgs(null));

    private string LanguageTagToString(LanguageTag languageTag) => languageTag switch
    {
        var _ when languageTag.Equals(KnownLanguageTags.All) => "",
        var _ when languageTag.Value.IsNullOrWhiteSpace() => "",
        _ => languageTag.Value,
    };

    private LanguageTag StringToLanguageTag(string str) => str switch
    {
        var _ when str.IsNullOrWhiteSpace() => KnownLanguageTags.All,
        _ => LanguageTag.Parse(str)
    };

    /// <summary>
    /// 項目の値は正規化されているか
    /// </summary>
    /// <returns></returns>
    public bool IsValidate() => Word.IsNotNullOrEmpty();

    private void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        PropertyChanged?.Invoke(this, e);
    }
    
    /// <summary>
    /// A null voice matches every entry. A narrator entry matches only a voice whose IdText is
    /// equal (case-sensitive), whatever the language. An entry for all languages (or a blank tag)
    /// matches every voice; otherwise the language must match, and the script too only when the
    /// entry's tag has one.
    /// </summary>
    public bool IsTarget( IVoice? voice)
    {
        if (voice is null)
        {
            return true;
        }

        if (Narrator is not null)
        {
            return Narrator.Equals(voice.IdText);
        }
        
        if (Language is not null && !Language.Equals(KnownLanguageTags.All))
        {
            var v = Language;
            return v.Script is null 
                ? Language.LanguageEquals(voice.Language) 
                : Language.LanguageScriptEquals(voice.Language);
        }

        return true;
    }
}
