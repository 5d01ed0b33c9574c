/*
 * Pairs a file path with a read-only list of language tags.
 */
using System.Collections.Generic;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Languages;

namespace Cydevex.Translators.Azure.Dictionary
{
    /// <summary>
    /// Record equality compares Languages by reference, not item by item.
    /// </summary>
    public sealed record TableDialogResult(FilePath FilePath, IReadOnlyList<LanguageTag> Languages);
}
