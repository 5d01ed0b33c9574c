/*
 * Converting a single entry is the one conversion that implementers must supply. The list overload
 * is a default method that converts entries one after another, awaiting each before yielding it.
 * Import then receives the converted entries.
 */
using System.Runtime.CompilerServices;

namespace Cydevex.Voices.Dictionary.Import;

/// <summary>
/// 辞書ファイルのエントリを <see cref="IImportEntry"/> に変換し、インポートするサービス
/// </summary>
public interface IDictionaryImportService
{
    ValueTask<IImportEntry> Convert(IImportableDictionaryEntry entry, CancellationToken cancellationToken);

    async IAsyncEnumerable<IImportEntry> Convert(IReadOnlyList<IImportableDictionaryEntry> entries, [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        foreach (var entry in entries)
        {
            // The same token reaches every Convert call, and through EnumeratorCancellation it
            // also picks up a token passed with WithCancellation.
            yield return await Convert(entry, cancellationToken);
        }
    }

    ValueTask Import(IReadOnlyList<IImportEntry> importEntry, CancellationToken cancellationToken);
}
