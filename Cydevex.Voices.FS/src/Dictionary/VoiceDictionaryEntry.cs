/*
 * Holds an immutable dictionary entry of word, reading and part-of-speech kind, keyed by its word
 * alone; it can be exported as a string map, validated by both validators and turned into the
 * engine registration structure.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;
using Cydevex.Extensions.DataStore;
using Cydevex.Voices.Dictionary.Import;
using Cydevex.Voices.FS.Parameters;

namespace Cydevex.Voices.FS.Dictionary;

public sealed record VoiceDictionaryEntry(
    string Word,
    string Reading,
    UserDicWordKind Kind = UserDicWordKind.ATTS_D_POS_MEI_SI)
    : IDataStoreItem, IImportableDictionaryEntry
{
    public VoiceDictionaryEntry() : this("")
    {
    }

    public VoiceDictionaryEntry(string word)
        : this(word, "")
    {
    }

    /// <summary>
    /// Only Word forms the key, so entries that differ just in reading or kind share a key.
    /// </summary>
    public object[] GetKey()
    {
        return [Word];
    }

    public IReadOnlyDictionary<string, string> ToIntermediate()
    {
        // Kind is stored by its enum name, not by its number.
        return new Dictionary<string, string> { { nameof(Word), Word }, { nameof(Reading), Reading },
            { nameof(Kind), Kind.ToString() } };
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public void RaisePropertyChanged()
    {
        // A null property name tells listeners that all properties may have changed.
        OnPropertyChanged(new PropertyChangedEventArgs(null));
    }

    public bool IsValidate()
    {
        return WordValidator.Validate(Word).IsEmpty()
               && ReadingValidator.Validate(Reading).IsEmpty();
    }

    /// <summary>
    /// ＴＴＳエンジン登録用構造体
    /// </summary>
    public TATTSLngDicWordA GenTATTSLngDicWordA()
    {
        // Next is set to IntPtr.Zero rather than to another structure.
        var instance = new TATTSLngDicWordA { notation = Word, phonetic = Reading, kind = Kind, Next = IntPtr.Zero };
        return instance;
    }

    private void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        PropertyChanged?.Invoke(this, e);
    }
}
