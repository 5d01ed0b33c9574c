/*
 * Converts importable dictionary entries into SAPI entries and writes the chosen ones to the data
 * store. Convert maps an entry through its intermediate dictionary and rates how fully it
 * converted. It also looks up a stored entry with the same word and language so the caller can
 * pick an action. Import then writes each SapiImportEntry as is, or for Safe under a renamed word
 * that is not yet stored.
 */
using Cydevex.Extensions;
using Cydevex.Extensions.DataStore;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Text;
using Cydevex.Voices.Dictionary.Import;

namespace Cydevex.Voices.Dictionary.Sapi;

public sealed class SapiDictionaryImportService(IDataStore databaseSynchronizer)
    : IDictionaryImportService
{
    public ValueTask<IImportEntry> Convert(IImportableDictionaryEntry entry, CancellationToken cancellationToken )
    {
        var (sapiEntry, importSupport ) = ToSapiEntry(entry);
        // An empty word skips the lookup. Only Word and Language form the key, so the reading
        // passed to Find is irrelevant.
        var otherEntry = sapiEntry.Word.Length > 0
            ? databaseSynchronizer.Find( new SapiEntry(sapiEntry.Word, "", sapiEntry.Language ))
            : null;
        return ValueTask.FromResult<IImportEntry>(new SapiImportEntry(sapiEntry, importSupport, otherEntry));
    }

    public ValueTask Import(IReadOnlyList<IImportEntry> importEntry, CancellationToken cancellationToken)
    {
        foreach (var src in importEntry)
        {
            // None and entries of other types are skipped; an action other than Upsert or Safe
            // writes nothing either.
            if (src.ImportAction == ImportAction.None) continue;
            if (src is not SapiImportEntry sei) continue;
            
            if(src.ImportAction == ImportAction.Upsert)
            {
                databaseSynchronizer.Upsert(sei.Entry);
                continue;
            }
            if (src.ImportAction == ImportAction.Safe)
            {
                databaseSynchronizer.Upsert(GetSafeEntry(sei.Entry));
                continue;
            }


        }

        return ValueTask.CompletedTask;
    }

    private static (SapiEntry, ImportSupportFlag) ToSapiEntry(IImportableDictionaryEntry entry)
    {
        var dic = entry.ToIntermediate();

        var w = IntermediateDictionary.GetWord(dic);
        var r = IntermediateDictionary.GetReading(dic);
        var l = IntermediateDictionary.GetLanguage(dic);
        var n = IntermediateDictionary.GetNarrator(dic);

        var ret = GetImportSupport(w, r, l);

        return (new SapiEntry(
            w ?? "",
            r ?? "", 
            LanguageTag.Parse( l), 
            n),
            ret);
    }
    /// <summary>
    /// A missing word makes the entry Unsupported. A missing reading or language only downgrades it
    /// to Converted.
    /// </summary>
    internal static ImportSupportFlag GetImportSupport(string? word, string? reading, string? language)
    {
        if(word == null) return ImportSupportFlag.Unsupported;
        if(reading == null) return ImportSupportFlag.Converted; 
        if(language == null) return ImportSupportFlag.Converted; 
        return ImportSupportFlag.AsIs;
    }

    private SapiEntry GetSafeEntry( SapiEntry entry)
    {
        // Appends a full-width underscore and the number passed through KanaEx.ToZenkaku to the
        // word.
        static string ConvertWord(string s, int i)
            => s + "＿" + i.ToString().Pipe(KanaEx.ToZenkaku);

        var word = entry.Word;
        // A word with no stored entry for this language is kept unchanged.
        if (databaseSynchronizer.Find(new SapiEntry(word, "", entry.Language)) == null) return entry;
        var x = 1;
        // Tries suffixes 1, 2, … in turn. If "ABC" and its suffix-1 form are both stored, the
        // suffix-2 form is used.
        while(databaseSynchronizer.Find(new SapiEntry(ConvertWord(word, x),"", entry.Language)) != null){
            x++;
        }

        // Only the word changes. Reading, language and narrator are carried over.
        return new SapiEntry(ConvertWord(word, x), entry.Reading, entry.Language, entry.Narrator);
    }
}
