/*
 * Exposes the dialog's name as the class's own name.
 */
namespace Cydevex.Voices.Dictionary.Import;

public static class ImportDictionaryDialog
{
    public static string DialogName { get; } = nameof(ImportDictionaryDialog);
}
