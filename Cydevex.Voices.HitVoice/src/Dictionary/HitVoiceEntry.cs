/*
 * Represents one user dictionary entry as an immutable record: a word, its reading, a part of
 * speech and seven integer option values. Constructors either take the options directly or copy
 * them from a WordOption, and the WordOption property rebuilds that struct from the stored ints on
 * each read. The entry is keyed by its word for the data store and flattens to a string map for
 * export. It checks itself through HitVoiceDictionaryValidator and matches search text across
 * word, reading and the part-of-speech display name.
 */
using Cydevex.Extensions.DataStore;
using Cydevex.Extensions.EnumeratedType;
using Cydevex.Extensions.Text;
using Cydevex.Voices.Dictionary.Import;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cydevex.Voices.HitVoice.Dictionary;

public sealed record HitVoiceEntry : IDataStoreItem, IImportableDictionaryEntry
{
    /// <summary>
    /// Starts with an empty word and reading and 普通名詞; WordOption(HitVoiceHinshi) leaves every
    /// option at zero, so all seven options are 0.
    /// </summary>
    public HitVoiceEntry()
    {
        Word = "";
        Reading = "";
        Hinshi = HitVoiceHinshi.普通名詞;
        var wordOption = new WordOption(HitVoiceHinshi.普通名詞);
        FutsuOpt1 = wordOption.FutsuOpt1;
        FutsuOpt2 = wordOption.FutsuOpt2;
        FutsuOpt3 = wordOption.FutsuOpt3;
        KoyuOpt1 = wordOption.KoyuOpt1;
        KeiyoOpt1 = wordOption.KeiyoOpt1;
        DoshiKaOpt1 = wordOption.DoshiKaOpt1;
        DoshiRaOpt1 = wordOption.DoshiRaOpt1;
    }

    public HitVoiceEntry(string word)
    {
        Word = word;
        Reading = "";
        Hinshi = HitVoiceHinshi.普通名詞;
        var wordOption = new WordOption(HitVoiceHinshi.普通名詞);
        FutsuOpt1 = wordOption.FutsuOpt1;
        FutsuOpt2 = wordOption.FutsuOpt2;
        FutsuOpt3 = wordOption.FutsuOpt3;
        KoyuOpt1 = wordOption.KoyuOpt1;
        KeiyoOpt1 = wordOption.KeiyoOpt1;
        DoshiKaOpt1 = wordOption.DoshiKaOpt1;
        DoshiRaOpt1 = wordOption.DoshiRaOpt1;
    }

    /// <summary>
    /// The options come from WordOption(hinshi), which yields zero for all seven whatever hinshi is
    /// passed, so only Word, Reading and Hinshi differ from the default entry.
    /// </summary>
    public HitVoiceEntry(string word, string reading, HitVoiceHinshi hinshi)
    {
        Word = word;
        Reading = reading;
        Hinshi = hinshi;
        var wordOption = new WordOption(hinshi);
        FutsuOpt1 = wordOption.FutsuOpt1;
        FutsuOpt2 = wordOption.FutsuOpt2;
        FutsuOpt3 = wordOption.FutsuOpt3;
        KoyuOpt1 = wordOption.KoyuOpt1;
        KeiyoOpt1 = wordOption.KeiyoOpt1;
        DoshiKaOpt1 = wordOption.DoshiKaOpt1;
        DoshiRaOpt1 = wordOption.DoshiRaOpt1;
    }

    /// <summary>
    /// Copies each option from the given struct field by field; the struct itself is not kept.
    /// </summary>
    public HitVoiceEntry(string word, string reading, HitVoiceHinshi hinshi, WordOption wordOption)
    {
        Word = word;
        Reading = reading;
        Hinshi = hinshi;
        FutsuOpt1 = wordOption.FutsuOpt1;
        FutsuOpt2 = wordOption.FutsuOpt2;
        FutsuOpt3 = wordOption.FutsuOpt3;
        KoyuOpt1 = wordOption.KoyuOpt1;
        KeiyoOpt1 = wordOption.KeiyoOpt1;
        DoshiKaOpt1 = wordOption.DoshiKaOpt1;
        DoshiRaOpt1 = wordOption.DoshiRaOpt1;
    }

    public HitVoiceEntry(string word, string reading, HitVoiceHinshi hinshi, int futsuOpt1, int futsuOpt2, int futsuOpt3, int koyuOpt1, int keiyoOpt1, int doshiKaOpt1, int doshiRaOpt1)
    {
        Word = word;
        Reading = reading;
        Hinshi = hinshi;
        FutsuOpt1 = futsuOpt1;
        FutsuOpt2 = futsuOpt2;
        FutsuOpt3 = futsuOpt3;
        KoyuOpt1 = koyuOpt1;
        KeiyoOpt1 = keiyoOpt1;
        DoshiKaOpt1 = doshiKaOpt1;
        DoshiRaOpt1 = doshiRaOpt1;
    }

    public string Word { get; init; }

    public string Reading { get; init; }

    public HitVoiceHinshi Hinshi { get; init; }

    public int FutsuOpt1 { get; init; }

    public int FutsuOpt2 { get; init; }

    public int FutsuOpt3 { get; init; }

    public int KoyuOpt1 { get; init; }

    public int KeiyoOpt1 { get; init; }

    public int DoshiKaOpt1 { get; init; }

    public int DoshiRaOpt1 { get; init; }

    /// <summary>
    /// Built anew on each read, so changing the returned struct does not alter the entry; with all
    /// options 0 its Encode gives "0000000".
    /// </summary>
    public WordOption WordOption => new(FutsuOpt1, FutsuOpt2, FutsuOpt3, KoyuOpt1, KeiyoOpt1, DoshiKaOpt1, DoshiRaOpt1);

    /// <summary>
    /// The store key is Word alone, so two entries with the same word but different readings or
    /// parts of speech share one key.
    /// </summary>
    public object[] GetKey() => [Word];

    /// <summary>
    /// Kind holds the enum member name from ToString, and Option holds the digit string from
    /// Encode, which WordOption.Decode reads back only while every option is a single digit.
    /// </summary>
    public IReadOnlyDictionary<string, string> ToIntermediate() => new Dictionary<string, string>
    {
        {"Word", Word},
        {"Reading", Reading},
        {"Kind",Hinshi.ToString()},
        {"Option",WordOption.Encode()},
    };

    /// <summary>
    /// A null property name in the event args tells listeners that all properties may have changed.
    /// </summary>
    public void RaisePropertyChanged() => OnPropertyChanged(new(null));

    public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// The entry counts as valid when the validator returns no items.
    /// </summary>
    public bool IsValidate() => HitVoiceDictionaryValidator.Validate(this).IsEmpty();

    void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
    {
        PropertyChanged?.Invoke(this, e);
    }

    /// <summary>
    /// Tries the query as given and in its half-width and full-width kana forms against word,
    /// reading and the display name of Hinshi; a null display name counts as no match through the
    /// == true checks, and an empty query matches every entry because Contains of an empty string
    /// is true.
    /// </summary>
    public bool IsSearchMatch(string x)
    {
        bool inWord = Word.Contains(x) ||
                      Word.Contains(KanaEx.ToHankaku(x)) ||
                      Word.Contains(KanaEx.ToZenkaku(x));
        bool inReading = Reading.Contains(x) ||
                         Reading.Contains(KanaEx.ToHankaku(x)) ||
                         Reading.Contains(KanaEx.ToZenkaku(x));
        bool inHinshi = EnumDisplayName.GetDisplayName(Hinshi)?.Contains(x) == true ||
                        (EnumDisplayName.GetDisplayName(Hinshi)?.Contains(KanaEx.ToHankaku(x)) == true) ||
                        (EnumDisplayName.GetDisplayName(Hinshi)?.Contains(KanaEx.ToZenkaku(x)) == true);
        return inWord || inReading || inHinshi;
    }
}
