/*
 * Exposes a DAISY 2 book stored in a zip archive. The constructor wraps the archive in a
 * ZipResource that locates the NCC entry and any master.smil file. It then runs a
 * Daisy2Initializer over that resource once. Every document property and query afterwards
 * delegates to the resulting implementation object. ZipResource maps entries to absolute URIs
 * under a fixed http base and maps them back to entry names on Open. As a result, relative
 * references between documents resolve like web paths.
 */
using Cydevex.Documents.DAISY2.MasterSMIL;
using Cydevex.Documents.DAISY2.NCC;
using Cydevex.Documents.SMIL;
using Cydevex.SourceGenerators.Disposable;
using System.IO.Compression;
using System.Linq;
using System.Reactive.Disposables;
using System.Runtime.Serialization;

namespace Cydevex.Documents.DAISY2;

[Disposable("_d")]
public sealed partial class ZippedDaisy2 : IDaisy2, IDisposable
{
    private readonly Daisy2Implements _implements;
    private readonly ZipArchive _zip;

    public ZippedDaisy2(ZipArchive zip, string entry)
    {
        _zip = zip;
        // The initializer is disposed when the constructor returns, so everything needed later
        // must already be held by the object Initialize returns.
        using var initializer = new Daisy2Initializer(new ZipResource(zip, entry));
        _implements = initializer.Initialize();
    }

    public NccDocument NccDocument => _implements.NccDocument;
    public MasterSmilDocument MasterSmilDocument => _implements.MasterSmilDocument;
    public SmilDocument[] SmilDocuments => _implements.SmilDocuments;
    public TextDocument[] TextDocuments => _implements.TextDocuments;

    public IEnumerable<Daisy2Text> GetTextByChapter() => _implements.GetTextByChapter();

    public IEnumerable<GroupedSmil> GroupHeadingNavigation() => _implements.GroupHeadingNavigation();

    /// <summary>
    /// Extraction runs synchronously, and the returned task is already complete.
    /// </summary>
    public Task ExtractToDirectory(string directory)
    {
        _zip.ExtractToDirectory(directory);
        return Task.CompletedTask;
    }

    #region Dispose

    [IgnoreDataMember]
    private bool disposedValue;

    [IgnoreDataMember]
    private readonly CompositeDisposable _d = [];

    /// <summary>
    /// The disposedValue flag makes repeated calls harmless. The composite is disposed only on the
    /// explicit path, not from the finalizer, which passes false.
    /// </summary>
    void Dispose(bool disposing)
    {
        if (disposedValue)
            return;

        if (disposing)
        {
            _d.Dispose();
        }

        disposedValue = true;
    }

    ~ZippedDaisy2()
    {
        Dispose(false);
    }

    #endregion

    sealed class ZipResource : IDaisy2Resource
    {
        private readonly ZipArchive _zip;
        private readonly ZipArchiveEntry _nccHtml;
        private readonly ZipArchiveEntry? _masterSmil;

        public ZipResource(ZipArchive zip, string entry)
        {
            _zip = zip;
            _nccHtml = FindNcc(zip, entry);
            _masterSmil = FindMasterSmil(zip);
        }

        public Stream OpenNcc() => _nccHtml.Open();

        public Uri GetNccUri() => AsUri(_nccHtml);

        public Stream? OpenMasterSmil() => _masterSmil?.Open();

        public Uri? GetMasterSmilUri() => _masterSmil is not null ? AsUri(_masterSmil) : null;

        public Stream Open(Uri uri)
        {
            string name = AsEntryName(uri);
            // GetEntry returns null for an unknown name, so a missing entry surfaces as a
            // NullReferenceException on Open.
            var entry = _zip.GetEntry(name)!;
            return entry.Open();
        }

        static ZipArchiveEntry FindNcc(ZipArchive archive, string entry) =>
            archive.GetEntry(entry) ?? throw new ArgumentException(nameof(entry));

        /// <summary>
        /// Matches on file name only, case-insensitively, in any folder, and takes the first match
        /// in archive order.
        /// </summary>
        static ZipArchiveEntry? FindMasterSmil(ZipArchive archive) => archive.Entries.FirstOrDefault(entry => entry.Name.Equals("master.smil", StringComparison.InvariantCultureIgnoreCase));

        static Uri AsUri(ZipArchiveEntry entry) => new(new Uri("http://example.com"), entry.FullName);

        /// <summary>
        /// For example, entry "book/ncc.html" becomes a URI with local path "/book/ncc.html", and
        /// trimming the slash gives back "book/ncc.html".
        /// </summary>
        static string AsEntryName(Uri uri) => uri.LocalPath.TrimStart('/');
    }
}
