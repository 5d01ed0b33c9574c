/*
 * Carries a chosen file path and the list of languages.
 */
using System.Collections.Generic;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.IO;

namespace Cydevex.JukeDoX4.Translation.Azure.Dictionary;
public sealed record TableDialogResult(FilePath FilePath, IReadOnlyList<LanguageTag> Languages);
