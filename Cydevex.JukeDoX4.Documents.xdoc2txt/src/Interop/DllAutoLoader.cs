/*
 * Finds the xd2txlib.dll library, wraps it and publishes the result as reactive state. Each
 * distinct Dll path from the option monitor, and each Refresh call, runs InitializeDll and stores
 * the result in InitPack. Available, XDoc2Txt and FoundDll are all read-only views derived from
 * that one property. The lookup tries the configured file first, then searches the app directory,
 * then the local user app-data directory. Disposing _d tears down the subscription and every
 * property.
 */
using System.IO;
using Microsoft.Extensions.Options;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Documents.xdoc2txt;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Location;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Options;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using Microsoft.Extensions.Logging;

namespace Cydevex.JukeDoX4.Documents.xdoc2txt.Interop;

[Disposable(nameof(_d))]
public sealed partial class DllAutoLoader : IDisposable
{
    private readonly IOptionsMonitor<XDoc2TxtOption> _optionOwner;

    [IgnoreDataMember]
    private readonly CompositeDisposable _d = new();

    private ReactivePropertySlim<InitializedPackage> InitPack { get; }
    public ReadOnlyReactivePropertySlim<bool> Available { get; }
    public IReadOnlyReactiveProperty<XDoc2Txt?> XDoc2Txt { get; }
    public IReadOnlyReactiveProperty<FilePath?> FoundDll { get; }


    public DllAutoLoader(IOptionsMonitor<XDoc2TxtOption> optionOwner)
    {
        _optionOwner = optionOwner;

        // DistinctUntilChanged uses the record's value equality, so storing a package equal to the
        // current one raises no notification.
        InitPack = new ReactivePropertySlim<InitializedPackage>(mode: ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe).AddTo(_d);
        optionOwner.ObserveCurrentAndChange()
            .Select(x => x.Dll)
            .DistinctUntilChanged()
            .Subscribe(x =>
            {
                // This subscription is set up before the derived properties because they take
                // InitPack.Value as their initial value.
                InitPack.Value = InitializeDll(x);
            })
            .AddTo(_d);

        // Available is true only when a wrapper was created; a found path alone does not count.
        Available = InitPack
            .Select(x => x.Dll is not null)
            .ToReadOnlyReactivePropertySlim(InitPack.Value.Dll is not null, mode: ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe)
            .AddTo(_d);

        XDoc2Txt = InitPack
            .Select(x => x.Dll)
            .ToReadOnlyReactivePropertySlim(InitPack.Value.Dll, mode: ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe)
            .AddTo(_d);

        FoundDll = InitPack
            .Select(x => x.FilePath)
            .ToReadOnlyReactivePropertySlim(InitPack.Value.FilePath, mode: ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe)
            .AddTo(_d);
    }
    
    /// <summary>
    /// Reruns the search with the current option without waiting for an option change, such as
    /// after the DLL has been copied into place.
    /// </summary>
    public void Refresh()
    {
        InitPack.Value = InitializeDll(_optionOwner.CurrentValue.Dll);
    }

    /// <summary>
    /// Never throws: every failure becomes a package whose wrapper and path are both null.
    /// </summary>
    private InitializedPackage InitializeDll(SpecialPath dllPath)
    {
        // Returns null when the directory is missing, holds no match, or anything throws,
        // including the wrapper constructor, so the caller falls through to the next location.
        InitializedPackage? Find(DirectoryPath directoryPath)
        {
            try
            {
                if (Directory.Exists(directoryPath))
                {
                    // Matches the exact file name in the directory and up to three levels of
                    // subdirectories, without the special directory entries.
                    var options = new EnumerationOptions()
                    {
                        MatchType = MatchType.Simple,
                        ReturnSpecialDirectories = false,
                        RecurseSubdirectories = true,
                        MaxRecursionDepth = 3,
                    };
                    // When several copies exist, the first one the enumeration yields is used, and
                    // that order depends on the file system.
                    var item = Directory.EnumerateFiles(directoryPath, "xd2txlib.dll", options).FirstOrDefault();
                    if (item is not null)
                    {
                        return new InitializedPackage(new XDoc2Txt(item), item);
                    }
                }

                return null;
            }
            catch
            {
                return null;
            }
        }

        try
        {
            
            // An existing configured file is used directly; if its wrapper constructor throws, the
            // catch below returns an empty package without searching the directories.
            if (File.Exists(dllPath.Path))
            {
                return new InitializedPackage(new XDoc2Txt(dllPath.Path), dllPath.Path);
            }

            if (Find(Directories.App) is { } appDir)
            {
                return appDir;
            }

            if (Find(Directories.UserAppLocal) is { } localAppData)
            {
                return localAppData;
            }

            // Nothing was found in any location, so Available becomes false and FoundDll becomes
            // null.
            return new InitializedPackage(default, default);
        }
        catch
        {
            return new InitializedPackage(default, default);
        }
    }

    /// <summary>
    /// Pairs the wrapper with the file it was loaded from, so FoundDll always names the DLL behind
    /// XDoc2Txt.
    /// </summary>
    private sealed record InitializedPackage(XDoc2Txt? Dll, FilePath? FilePath);

    [IgnoreDataMember]
    private bool disposedValue;

    /// <summary>
    /// リソースの解放
    /// </summary>
    private void Dispose(bool disposing)
    {
        // The flag makes a repeated Dispose a no-op.
        if (!this.disposedValue)
        {
            if (disposing)
            {
                _d.Dispose();
            }

            this.disposedValue = true;
        }
    }

    ~DllAutoLoader()
    {
        // Passes false so _d is left alone and only the flag is set.
        Dispose(disposing: false);
    }

    /// <summary>リソース破棄。</summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
