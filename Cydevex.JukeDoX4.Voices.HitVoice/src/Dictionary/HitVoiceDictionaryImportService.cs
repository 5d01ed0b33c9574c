/*
 * Imports user dictionary entries into the data store in two steps. Convert maps an importable
 * entry to an engine entry with a support flag and looks up any stored entry with the same word.
 * Import then writes each converted entry according to the action chosen for it. Lookups build an
 * entry from the word alone, so stored entries are matched by word only.
 */
using Cydevex.Extensions;
using Cydevex.Extensions.DataStore;
using Cydevex.Extensions.Text;
using Cydevex.Voices.Dictionary.Import;
using Cydevex.Voices.HitVoice.Dictionary;

namespace Cydevex.JukeDoX4.Voices.HitVoice.Dictionary;

/// <summary>
/// 法人向け日本語音声のユーザー辞書のインポート
/// </summary>
public sealed class HitVoiceDictionaryImportService(IDataStore database) : IDictionaryImportService
{
    private readonly IDataStore _database = database;

    public ValueTask<IImportEntry> Convert(IImportableDictionaryEntry entry, CancellationToken cancellationToken)
    {
        var (hitVoiceEntry, flag) = ToHitVoiceEntry(entry);
        // An entry with no word gets an empty word and the Unsupported flag, so it is not looked
        // up and its existing entry is null.
        var existEntry = hitVoiceEntry.Word.Length > 0
            ? _database.Find(new HitVoiceEntry(hitVoiceEntry.Word))
            : null;
        return ValueTask.FromResult<IImportEntry>(new HitVoiceDictionaryImportEntry(hitVoiceEntry, flag, existEntry!));
    }

    public ValueTask Import(IReadOnlyList<IImportEntry> importEntry, CancellationToken cancellationToken)
    {
        // Entries of any other type are skipped, and actions other than Upsert and Safe write
        // nothing.
        foreach (var entry in importEntry.OfType<HitVoiceDictionaryImportEntry>())
        {
            if (entry.ImportAction == ImportAction.Upsert)
            {
                // Upsert replaces any stored entry that has the same word.
                _database.Upsert(entry.Entry);
            }
            else if (entry.ImportAction == ImportAction.Safe)
            {
                _database.Upsert(GetSafeEntry(entry.Entry));
            }
        }

        return ValueTask.CompletedTask;
    }

    /// <summary>
    /// A missing part of speech or option is filled in, so such entries are Converted; a missing word
    /// cannot be imported.
    /// </summary>
    internal static (HitVoiceEntry Entry, ImportSupportFlag Flag) ToHitVoiceEntry(IImportableDictionaryEntry entry)
    {
        var dictionary = entry.ToIntermediate();
        var word = dictionary.GetWord();
        var reading = dictionary.GetReading();
        var kind = dictionary.GetKind();
        var option = dictionary.GetOption();

        // The flag is Unsupported when the word is missing. It is Converted when the reading, kind
        // or option is missing, or when the kind is not a HitVoiceHinshi name. Otherwise it is
        // AsIs.
        var flag = word is null
            ? ImportSupportFlag.Unsupported
            : reading is null || kind is null || option is null || !Enum.TryParse<HitVoiceHinshi>(kind, out _)
                ? ImportSupportFlag.Converted
                : ImportSupportFlag.AsIs;

        // A missing or unknown kind falls back to 普通名詞. With no option, the default option for
        // that part of speech is used.
        var hinshi = Enum.TryParse<HitVoiceHinshi>(kind, out var h) ? h : HitVoiceHinshi.普通名詞;
        var wordOption = option is null ? new WordOption(hinshi) : WordOption.Decode(option);
        return (new HitVoiceEntry(word ?? "", reading ?? "", hinshi, wordOption), flag);
    }

    private HitVoiceEntry GetSafeEntry(HitVoiceEntry entry)
    {
        // Safe is the default for a new word: with no existing entry it is registered as it is.
        if (_database.Find(new HitVoiceEntry(entry.Word)) is null)
        {
            return entry;
        }

        // The count goes up from 1 until the renamed word is free. For example, if the word and
        // its ＿1 form are both stored, the ＿2 form is returned.
        var i = 1;
        while (_database.Find(new HitVoiceEntry(ConvertWord(entry.Word, i))) is not null)
        {
            i++;
        }

        return entry with { Word = ConvertWord(entry.Word, i) };

        static string ConvertWord(string s, int i)
        {
            return s + "＿" + i.ToString().Pipe(KanaEx.ToZenkaku);
        }
    }
}
