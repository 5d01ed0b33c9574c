/*
 * Edits one user dictionary entry through four observable properties, which GetResult combines
 * into an entry. The entry is keyed by its word alone and checked by the dictionary validator. The
 * static helpers normalise the word and reading that the user types.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Cydevex.Extensions;
using Cydevex.Extensions.DataStore;
using Cydevex.Extensions.MorphologicalAnalysis;
using Cydevex.Extensions.MorphologicalAnalysis.Option;
using Cydevex.Extensions.Text;
using Cydevex.Voices.HitVoice.Dictionary;

namespace Cydevex.JukeDoX4.Voices.HitVoice.Dictionary;

/// <summary>
/// 法人向け日本語音声のユーザー辞書項目の編集
/// </summary>
public sealed partial class HitVoiceEntryEditor : ObservableObject, IDataStoreItemEditor<HitVoiceEntry>
{
    public HitVoiceEntryEditor() : this("", "", HitVoiceHinshi.普通名詞, new WordOption(HitVoiceHinshi.普通名詞))
    {
    }

    public HitVoiceEntryEditor(string word, string reading, HitVoiceHinshi hinshi, WordOption wordOption)
    {
        _word = word;
        _reading = reading;
        _hinshi = hinshi;
        _wordOption = wordOption;
    }

    [ObservableProperty]
    private string _word;

    [ObservableProperty]
    private string _reading;

    [ObservableProperty]
    private HitVoiceHinshi _hinshi;

    [ObservableProperty]
    private WordOption _wordOption;

    /// <summary>
    /// The backing fields are set directly, so no event is raised for each property. Instead, one
    /// notification with an empty name tells bindings that every property has changed.
    /// </summary>
    public void UpdateAll(HitVoiceEntry self)
    {
        _word = self.Word;
        _reading = self.Reading;
        _hinshi = self.Hinshi;
        _wordOption = self.WordOption;
        OnPropertyChanged(string.Empty);
    }

    public HitVoiceEntry GetResult() => new(Word, Reading, Hinshi, WordOption);

    /// <summary>
    /// The key is only the word, the same field the importer uses to match stored entries.
    /// </summary>
    public object[] GetKey() => [Word];

    /// <summary>
    /// The entry is valid only when the validator reports no errors.
    /// </summary>
    public bool IsValidate() => HitVoiceDictionaryValidator.Validate(GetResult()).IsEmpty();

    /// <summary>
    /// The engine takes full-width words only.
    /// </summary>
    public static string FixWord(string? value, HitVoiceHinshi hinshi)
        => (value ?? "").Trim().ToZenkaku();

    /// <summary>
    /// A reading the validator accepts is returned unchanged. Otherwise it is read as katakana with
    /// Kuromoji and made full-width.
    /// </summary>
    public static string FixReading(string? value, HitVoiceHinshi hinshi)
    {
        // A null reading is treated as empty before it is validated.
        value ??= "";
        // A valid reading is returned untrimmed. Otherwise the trimmed text is converted, so the
        // part of speech only affects the validation.
        if (HitVoiceDictionaryValidator.ValidateReading(value, hinshi).IsEmpty())
        {
            return value;
        }

        return Kuromoji.ToReading(value.Trim(), new ToReadingOption { Target = ToReadingTarget.Standard, Mode = ToReadingMode.Katakana }).ToZenkaku();
    }
}
