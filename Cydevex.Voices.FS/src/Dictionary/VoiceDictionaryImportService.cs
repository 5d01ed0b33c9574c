/*
 * Turns importable entries into FineSpeech dictionary entries, pairs each with any stored entry of
 * the same word, and writes the chosen ones to the data store. Convert runs per entry first;
 * Import then acts on each entry's ImportAction, either overwriting by word or, for Safe, moving
 * the entry to an unused word.
 */
using Cydevex.Extensions;
using Cydevex.Extensions.DataStore;
using Cydevex.Extensions.Text;
using Cydevex.Voices.Dictionary.Import;
using Cydevex.Voices.FS.Parameters;

namespace Cydevex.Voices.FS.Dictionary;

/// <summary>
/// 個人向け高品質日本語音声のユーザー辞書へのインポート
/// </summary>
public sealed class VoiceDictionaryImportService(IDataStore databaseSynchronizer)
    : IDictionaryImportService
{
    public ValueTask<IImportEntry> Convert(IImportableDictionaryEntry entry, CancellationToken cancellationToken)
    {
        // The word is normalised before the lookup, so a stored entry is found under the fixed
        // word, not the raw one.
        var (voiceEntry, importSupport) = ToVoiceDictionaryEntry(entry);
        // Word alone forms the key (see VoiceDictionaryEntry.GetKey); an empty word skips the
        // lookup entirely.
        var otherEntry = voiceEntry.Word.Length > 0
            ? databaseSynchronizer.Find(new VoiceDictionaryEntry(voiceEntry.Word))
            : null;
        return ValueTask.FromResult<IImportEntry>(new VoiceDictionaryImportEntry(voiceEntry, importSupport, otherEntry));
    }

    public ValueTask Import(IReadOnlyList<IImportEntry> importEntry, CancellationToken cancellationToken)
    {
        foreach (var src in importEntry)
        {
            // None and entries of other types are skipped.
            if (src.ImportAction == ImportAction.None) continue;
            if (src is not VoiceDictionaryImportEntry vie) continue;

            // Upsert replaces a stored entry whose word matches, since the word is the key.
            if (src.ImportAction == ImportAction.Upsert)
            {
                databaseSynchronizer.Upsert(vie.Entry);
                continue;
            }
            if (src.ImportAction == ImportAction.Safe)
            {
                // Safe never overwrites: GetSafeEntry first picks a word that is not yet stored.
                databaseSynchronizer.Upsert(GetSafeEntry(vie.Entry));
            }
        }

        return ValueTask.CompletedTask;
    }

    /// <summary>
    /// The word and reading are normalised as the editor does; a reading that is not a FineSpeech
    /// reading, or a kind written by another engine, makes the entry converted.
    /// </summary>
    private static (VoiceDictionaryEntry, ImportSupportFlag) ToVoiceDictionaryEntry(IImportableDictionaryEntry entry)
    {
        var intermediate = entry.ToIntermediate();

        var sourceWord = intermediate.GetWord();
        var sourceReading = intermediate.GetReading();
        var kindName = intermediate.GetKind();
        // A kind that fails to parse, or equals ATTS_D_POS_FIND_ALL, counts as no kind.
        var hasKind = Enum.TryParse<UserDicWordKind>(kindName, out var kind) && kind != UserDicWordKind.ATTS_D_POS_FIND_ALL;

        if (sourceWord == null) return (new VoiceDictionaryEntry(), ImportSupportFlag.Unsupported);

        var word = VoiceDictionaryEntryEditor.FixWord(sourceWord);
        // A missing reading falls back to the word itself, and that entry is then reported as
        // Converted.
        var reading = VoiceDictionaryEntryEditor.FixReading(sourceReading ?? sourceWord);
        // AsIs needs a given reading that fixing leaves unchanged and a usable kind; anything else
        // is Converted, with ATTS_D_POS_MEI_SI as the kind when none was usable.
        var asIs = sourceReading != null && reading == sourceReading && hasKind;
        return (new VoiceDictionaryEntry(word, reading, hasKind ? kind : UserDicWordKind.ATTS_D_POS_MEI_SI),
            asIs ? ImportSupportFlag.AsIs : ImportSupportFlag.Converted);
    }

    private VoiceDictionaryEntry GetSafeEntry(VoiceDictionaryEntry entry)
    {
        static string ConvertWord(string s, int i)
            => s + "＿" + i.ToString().Pipe(KanaEx.ToZenkaku);

        // A word that is not stored yet is kept as it is; only a taken word gets a suffix.
        if (databaseSynchronizer.Find(new VoiceDictionaryEntry(entry.Word)) == null) return entry;
        var x = 1;
        // Counters are tried from 1 upward with one Find each: if the word with suffix 1 is also
        // stored, suffix 2 is returned.
        while (databaseSynchronizer.Find(new VoiceDictionaryEntry(ConvertWord(entry.Word, x))) != null)
        {
            x++;
        }

        return entry with { Word = ConvertWord(entry.Word, x) };
    }
}
