/*
 * Gives VoiceDictionaryEntry a mutable editing form. The setters normalize the word and reading
 * before storing them and raise change notifications. GetResult builds a new entry from the
 * current values, and UpdateAll or UpdateValues load values from an existing entry.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Cydevex.Extensions.DataStore;
using Cydevex.Extensions.MorphologicalAnalysis;
using Cydevex.Extensions.MorphologicalAnalysis.Option;
using Cydevex.Voices.Dictionary;
using Cydevex.Voices.FS.Parameters;

namespace Cydevex.Voices.FS.Dictionary;

public sealed class VoiceDictionaryEntryEditor : ObservableObject, IDataStoreItemEditor<VoiceDictionaryEntry>
{
    private string _word;
    private string _reading;
    private UserDicWordKind _kind;

    public VoiceDictionaryEntryEditor(string word, string reading, UserDicWordKind kind)
    {
        _word = word;
        _reading = reading;
        _kind = kind;
    }

    public VoiceDictionaryEntryEditor()
    {
        _word = "";
        _reading = "";
        // The default kind is ATTS_D_POS_FIND_ALL, unlike VoiceDictionaryEntry, which defaults to
        // ATTS_D_POS_MEI_SI.
        _kind = UserDicWordKind.ATTS_D_POS_FIND_ALL;
    }

    public string Word
    {
        get => _word;
        // The value is normalized before the comparison, so a value that normalizes to the current
        // word raises no notification.
        set => SetProperty(ref _word, FixWord(value));
    }

    public string Reading
    {
        get => _reading;
        set
        {
            value = FixReading(value);
            SetProperty(ref _reading, value);
        }
    }

    public UserDicWordKind Kind
    {
        get => _kind;
        set => SetProperty(ref _kind, value);
    }

    public void UpdateAll(VoiceDictionaryEntry self)
    {
        // The fields are written directly, not through the setters, and then one notification with
        // an empty name signals that all properties changed.
        _word = FsUserDicConverter.ConvertWord(self.Word);
        _reading = FixReading(self.Reading);
        _kind = self.Kind;
        OnPropertyChanged(string.Empty);
    }

    public VoiceDictionaryEntry GetResult()
    {
        return new VoiceDictionaryEntry(Word, Reading, Kind);
    }

    public object[] GetKey()
    {
        return [Word];
    }

    public bool IsValidate()
    {
        return WordValidator.Validate(Word).IsEmpty() && ReadingValidator.Validate(Reading).IsEmpty();
    }

    public static string FixWord(string value)
    {
        return FsUserDicConverter.ConvertWord(value);
    }

    public static string FixReading(string value)
    {
        // A reading that already passes ReadingValidator comes back unchanged. Only a failing one
        // is turned into a katakana reading by Kuromoji and then passed through ConvertReading.
        if (ReadingValidator.Validate(value).IsEmpty() == false)
        {
            return FsUserDicConverter.ConvertReading(
                Kuromoji.ToReading(value,
                    new ToReadingOption
                        { Target = ToReadingTarget.Standard, Mode = ToReadingMode.Katakana }));
        }

        return value;
    }

    public void UpdateValues(VoiceDictionaryEntry self)
    {
        // Unlike UpdateAll, this keeps the current word and copies the reading without FixReading.
        _reading = self.Reading;
        _kind = self.Kind;
        OnPropertyChanged(string.Empty);
    }
}
