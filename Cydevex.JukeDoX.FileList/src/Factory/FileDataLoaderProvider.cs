/*
 * Asks each loader whether it can read a file path and groups the reported loader candidates by
 * document origin. Loaders are awaited one at a time in list order, so candidates within a group
 * keep that order. The origin overload reruns the full scan on the origin's file path and picks
 * out one group.
 */
using Cydevex.Documents.DataModel.Loading;
using Cydevex.Extensions.IO;

namespace Cydevex.JukeDoX.FileList.Factory;

public sealed class FileDataLoaderProvider
{
    private readonly IReadOnlyList<IDocumentDataLoader> _loaders;

    public FileDataLoaderProvider(IReadOnlyList<IDocumentDataLoader> loaders)
    {
        _loaders = loaders;
    }

    /// <summary>
    /// Loaders reporting unavailable add nothing, so an origin appears only if some loader reported
    /// it.
    /// </summary>
    public async ValueTask<IReadOnlyDictionary<DocumentOrigin, LoaderCandidates>> GetCandidates(string path, CancellationToken cancellationToken)
    {
        var docDict = new Temp();

        foreach (var loader in _loaders)
        {
            var docs = await loader.GetCompatibilityAsync(path, cancellationToken);
            if (docs.Available)
            {
                foreach (var doc in docs.Compatibilities)
                {
                    var c = new LoaderCandidate(doc, loader);
                    docDict.Add(c);
                }
            }
        }

        return docDict;
    }

    public async ValueTask<LoaderCandidates?> GetCandidates(DocumentOrigin documentOrigin, CancellationToken cancellationToken)
    {
        var dict = await GetCandidates(documentOrigin.FilePath, cancellationToken);

        // Returns null when no loader reported this exact origin.
        if (dict.TryGetValue(documentOrigin, out var candidates))
        {
            return candidates;
        }

        return null;
    }

    private sealed class Temp : Dictionary<DocumentOrigin, LoaderCandidates>
    {

        /// <summary>
        /// Appends to the origin's existing group or starts a new one.
        /// </summary>
        public void Add(LoaderCandidate candidate)
        {
            if (ContainsKey(candidate.DocumentOrigin))
            {
                this[candidate.DocumentOrigin].Add(candidate);
            }
            else
            {
                var newItem = new LoaderCandidates { candidate };
                this.Add(candidate.DocumentOrigin, newItem);
            }
        }


    }
}
