/*
 * Turns an importable dictionary entry into a HitVoiceSymEntry with a support flag, then writes
 * the chosen entries to the data store. Convert reads the word, symbol, reading and narrator from
 * the entry's intermediate form. It builds the symbol text, keeping valid symbol text and
 * otherwise asking the current synthesizer to convert it, and attaches any stored entry with the
 * same word. Import then walks the converted entries in order: Upsert overwrites by word, while
 * Safe stores the entry under the first free suffixed word.
 */
using Cydevex.Extensions;
using Cydevex.Extensions.DataStore;
using Cydevex.Extensions.Text;
using Cydevex.Voices.Dictionary.Import;

namespace Cydevex.Voices.HitVoice.Symbol
;

public sealed class HitVoiceSymDictionaryImportService(
    IDataStore database,
    HitVoiceSynthesizeSystem synthesizeSystem
) : IDictionaryImportService
{
    private readonly IDataStore _database = database;
    private readonly HitVoiceSynthesizeSystem _synthesizeSystem = synthesizeSystem;

    public async ValueTask<IImportEntry> Convert(IImportableDictionaryEntry entry, CancellationToken cancellationToken)
    {
        (var hitVoiceEntry, var flag) = await ToVoiceDictionaryEntry(entry);
        // CreateSymEntry turns a null word into an empty string; an empty word skips the store
        // lookup and is reported as having no existing entry.
        var existEntry = hitVoiceEntry.Word.Length > 0
            ? _database.Find(new HitVoiceSymEntry(hitVoiceEntry.Word))
            : null;
        return new HitVoiceSymDictionaryImportEntry(hitVoiceEntry, flag, existEntry);
    }

    public ValueTask Import(IReadOnlyList<IImportEntry> importEntry, CancellationToken cancellationToken)
    {
        foreach (var entry in importEntry)
        {
            if (entry.ImportAction == ImportAction.None)
            {
                continue;
            }

            // Entries produced by another service are skipped without error.
            if (entry is not HitVoiceSymDictionaryImportEntry imEntry)
            {
                continue;
            }


            if (entry.ImportAction == ImportAction.Upsert)
            {
                _database.Upsert(imEntry.Entry);
            }
            else if (entry.ImportAction == ImportAction.Safe)
            {
                // On a clash the stored entry stays untouched and a renamed copy is written
                // instead.
                var safeEntry = GetSafeEntry(imEntry.Entry);
                _database.Upsert(safeEntry);
            }
        }
        return ValueTask.CompletedTask;
    }

    private async ValueTask<(HitVoiceSymEntry, ImportSupportFlag)> ToVoiceDictionaryEntry(IImportableDictionaryEntry entry)
    {
        var dictionary = entry.ToIntermediate();
        var word = dictionary.GetWord();
        var symbol = dictionary.GetSymbol();
        var reading = dictionary.GetReading();
        var narrator = dictionary.GetNarrator();
        var flag = GetSupportFlag(word, symbol, narrator);
        var hitVoiceEntry = await CreateSymEntry(word, symbol, reading, narrator);
        return (hitVoiceEntry, flag);
    }

    /// <summary>
    /// A missing word makes the entry unsupported; a missing symbol or narrator only makes it
    /// converted.
    /// </summary>
    internal static ImportSupportFlag GetSupportFlag(string? word, string? symbol, string? narrator)
    {
        if (word is null)
        {
            return ImportSupportFlag.Unsupported;
        }
        else if (symbol is null)
        {
            return ImportSupportFlag.Converted;
        }
        else if (narrator is null)
        {
            return ImportSupportFlag.Converted;
        }
        else
        {
            return ImportSupportFlag.AsIs;
        }
    }

    async ValueTask<HitVoiceSymEntry> CreateSymEntry(string? word, string? symbol, string? reading, string? narrator)
    {
        word ??= "";
        // A null, empty or whitespace symbol falls back to the reading, so an entry with only a
        // reading still gets symbol text.
        var symbolSource = string.IsNullOrWhiteSpace(symbol) ? reading : symbol;
        var value = await GetSymbol(symbolSource);
        return new HitVoiceSymEntry(word, value, narrator);
    }

    async ValueTask<string> GetSymbol(string? symbolSource)
    {
        if (symbolSource is null)
        {
            return "";
        }

        // Validate reports problems found in the text; none means the source is already symbol
        // text and is kept unchanged.
        var isValid = !HitVoiceSymbolHelper.Validate(symbolSource).Any();
        if (isValid)
        {
            return symbolSource;
        }
        var synthesizer = _synthesizeSystem.GetSynthesizer();
        // Without an available synthesizer, text that is not symbol text cannot be converted, so
        // the entry gets an empty symbol.
        if (synthesizer is null)
        {
            return "";
        }
        return await synthesizer.ConvertToSymbolAsync(symbolSource, CancellationToken.None);
    }

    HitVoiceSymEntry GetSafeEntry(HitVoiceSymEntry entry)
    {
        var word = entry.Word;
        if (_database.Find(new HitVoiceSymEntry(word)) is null) return entry;
        var i = 1;
        // Counts up from 1 until a suffixed word is free: if abc and its suffix-1 form both exist,
        // the loop stops at i = 2 and the entry is renamed with suffix 2.
        while (_database.Find(new HitVoiceSymEntry(ConvertWord(word, i))) is not null)
        {
            i++;
        }
        return new HitVoiceSymEntry(ConvertWord(word, i), entry.Sym, entry.Narrator);

        static string ConvertWord(string s, int i)
        {
            // The counter text passes through KanaEx.ToZenkaku before it is appended after the ＿
            // separator.
            return s + "＿" + i.ToString().Pipe(KanaEx.ToZenkaku);
        }
    }
}
