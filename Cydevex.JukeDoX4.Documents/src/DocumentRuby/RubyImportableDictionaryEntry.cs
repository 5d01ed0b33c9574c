/*
 * Adapts one ruby to the dictionary import interface.
 */
using System.Collections.Generic;
using Cydevex.Documents.DataModel.Ruby;
using Cydevex.Voices.Dictionary.Import;

namespace Cydevex.JukeDoX4.Documents.DocumentRuby;

internal sealed class RubyImportableDictionaryEntry : IImportableDictionaryEntry
{
    private readonly IRuby _ruby;

    public RubyImportableDictionaryEntry(IRuby ruby)
    {
        _ruby = ruby;
    }

    /// <summary>
    /// Builds a new dictionary on each call from the ruby's current values, mapping base text to
    /// Word and ruby content to Reading.
    /// </summary>
    public IReadOnlyDictionary<string, string> ToIntermediate()
    {
        return new Dictionary<string, string>
        {
            ["Word"] = _ruby.RubyBase,
            ["Reading"] = _ruby.RubyContent,
        };
    }
}
