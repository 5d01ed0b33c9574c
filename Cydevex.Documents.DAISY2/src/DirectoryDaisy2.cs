/*
 * Presents a DAISY 2 book stored as a folder on disk. The constructor reads all documents at once
 * through Daisy2Initializer, using a private DirectoryResource that maps NCC, master SMIL and
 * linked URIs to files under Root. Document properties and the grouping and text methods forward
 * to the Daisy2Implements result. Dispose follows the standard pattern around the
 * CompositeDisposable.
 */
using Cydevex.Documents.DAISY2.MasterSMIL;
using Cydevex.Documents.DAISY2.NCC;
using Cydevex.Documents.SMIL;
using Cydevex.Extensions.IO;
using Cydevex.SourceGenerators.Disposable;
using System.Reactive.Disposables;
using System.Runtime.Serialization;

namespace Cydevex.Documents.DAISY2;

[Disposable]
public sealed class DirectoryDaisy2 : IDaisy2
{
    /// <summary>
    /// 封印しているインスタンスです。
    /// </summary>
    private readonly Daisy2Implements _implements;

    [IgnoreDataMember]
    private bool disposedValue;

    [IgnoreDataMember]
    private readonly CompositeDisposable _d = new CompositeDisposable();

    /// <summary>
    /// 格納先ディレクトリへのパスを取得します。
    /// </summary>
    public string Root { get; }

    /// <summary>
    /// Daisy2 nccドキュメントを取得します。
    /// </summary>
    public NccDocument NccDocument => _implements.NccDocument;

    /// <summary>
    /// Daisy2 master.smilドキュメントを取得します。
    /// </summary>
    public MasterSmilDocument? MasterSmilDocument => _implements.MasterSmilDocument;

    /// <summary>
    /// Daisy2 smilドキュメント群を取得します。
    /// </summary>
    public SmilDocument[] SmilDocuments => _implements.SmilDocuments;

    /// <summary>
    /// Daisy2 textドキュメント群を取得します。
    /// </summary>
    public TextDocument[] TextDocuments => _implements.TextDocuments;

    /// <summary>
    /// Daisy2Documentを初期化し、
    /// 内部ドキュメントの読み込みを実施します。
    /// </summary>
    /// <param name="root"></param>
    public DirectoryDaisy2(string root)
    {
        Root = root;

        // The initializer and the resource it holds live only through Initialize. The loaded
        // documents stay in _implements for the life of this object.
        using var initializeContext = new Daisy2Initializer(new DirectoryResource(root));
        _implements = initializeContext.Initialize();
    }

    /// <summary>
    /// Daisy2ドキュメントを指定先に展開します。
    /// </summary>
    /// <param name="directory"></param>
    /// <returns></returns>
    public Task ExtractToDirectory(string directory)
    {
        // The copy runs synchronously, so the returned task has already completed.
        DirectoryEx.DirectoryCopy(Root, directory, true, true);

        return Task.CompletedTask;
    }

    /// <summary>
    /// 章別に結合されたデータを取得します。
    /// </summary>
    /// <returns></returns>
    public IEnumerable<Daisy2Text> GetTextByChapter()
    {
        return _implements.GetTextByChapter();
    }

    /// <summary>
    /// Nccの見出し単位でグループ化された SmilItem を列挙します。
    /// </summary>
    /// <returns></returns>
    public IEnumerable<GroupedSmil> GroupHeadingNavigation()
    {
        return _implements.GroupHeadingNavigation();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
        // The flag makes a second Dispose call a no-op.
        if (disposedValue)
        {
            return;
        }

        // The finalizer passes false, so the managed CompositeDisposable is disposed only from an
        // explicit Dispose call.
        if (disposing)
        {
            _d.Dispose();
        }

        disposedValue = true;
    }

    ~DirectoryDaisy2()
    {
        Dispose(false);
    }

    private sealed class DirectoryResource(string root) : IDaisy2Resource
    {
        public Stream? OpenNcc()
        {
            return File.OpenRead(Path.Combine(root, "ncc.html"));
        }

        public Uri? GetNccUri()
        {
            // new Uri throws for a relative path, so the path is made absolute first.
            return new Uri(Path.GetFullPath(Path.Combine(root, "ncc.html")));
        }

        public Stream? OpenMasterSmil()
        {
            // The whole tree is searched again on each call. A missing master.smil gives null
            // rather than an error.
            if (FindMaster((DirectoryPath)root) is { } f && f.Exists())
            {
                return File.OpenRead(f.GetReadPathOrThrow());
            }

            return null;
        }

        public Uri? GetMasterSmilUri()
        {
            if (FindMaster((DirectoryPath)root) is { } f &&
               f.Exists())
            {
                return new Uri(f.GetReadPathOrThrow());
            }

            return null;
        }

        public Stream Open(Uri uri)
        {
            // Only the local path of the URI is used, so linked resources must resolve to files on
            // disk.
            return File.OpenRead(uri.LocalPath);
        }

        private static FilePath? FindMaster(DirectoryPath root)
        {
            // The search is recursive. When several master.smil files exist, the first one
            // Directory.GetFiles returns is used.
            var files = Directory.GetFiles((string)root, "master.smil",SearchOption.AllDirectories);
            if(files.Length == 0)
            {
                return null;
            }

            return (FilePath)files.FirstOrDefault()!;
        }
    }
}
