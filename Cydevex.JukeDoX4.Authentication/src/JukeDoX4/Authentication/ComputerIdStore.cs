/*
 * Chooses which hardware id identifies this machine and turns it into the ComputerId string that
 * AuthIdStore uses as key material. The constructor loads the id cached in a JSON file and keeps
 * it if it is still among the provider's candidates; otherwise it falls back to the first
 * candidate. ComputerId and HardwareIdChanged are derived reactively from the selected HardwareId.
 * Each new selection, including the initial one, is written back to the cache file.
 */
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Reactive.Bindings.Helpers;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions.Diagnostics;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;

namespace Cydevex.JukeDoX4.Authentication;

/// <summary>
/// ハードウェア固有ID
/// </summary>
[Disposable]
[Logging]
public sealed partial class ComputerIdStore : IDisposable
{
    private readonly AuthenticationOptionOwner _settingManager;


    public ComputerIdStore(AuthenticationOptionOwner settingManager, IHardwareIdProvider hardwareIdProvider)
    {
        _settingManager = settingManager;
        HardwareIdCandidates = hardwareIdProvider.Values.ToReadOnlyObservableList();
        CachedHardwareId = new ReactivePropertySlim<HardwareId?>(Load()).AddTo(_d);
        // A cached id that no longer appears among the candidates is ignored, so the starting
        // selection is always one of the current candidates.
        var target = CachedHardwareId.Value is { } h && HardwareIdCandidates.Contains(h)
            ? h
            : HardwareIdCandidates[0];
        HardwareId = new ReactivePropertySlim<HardwareId?>(target).AddTo(_d);

        ComputerId = HardwareId.Select(ToComputerId)
            .ToReadOnlyReactivePropertySlim(ToComputerId(HardwareId.Value))
            .AddTo(_d);

        // True while the selected id equals the one loaded from the cache. Save does not update
        // CachedHardwareId, so it keeps its startup value unless it is set from outside.
        HardwareIdChanged = HardwareId
            .CombineLatest(CachedHardwareId, IsCachedHardwareId)
            .ToReadOnlyReactivePropertySlim(IsCachedHardwareId(HardwareId.Value, CachedHardwareId.Value))
            .AddTo(_d);

        // By default, ReactivePropertySlim emits its current value on subscribe, so the starting
        // selection is saved immediately.
        HardwareId.Subscribe(x =>
        {
            Save(x);
        }).AddTo(_d);

        // Decodes Base64Hash, truncates or zero-pads it to 16 bytes, and writes it as hex with the
        // dashes removed, giving 32 uppercase hex digits. A 32-byte hash keeps its first 16 bytes;
        // a 10-byte one gets 6 zero bytes appended.
        static string ToComputerId(HardwareId? x)
        {
            var base64 = Convert.FromBase64String(x!.Base64Hash);
            Array.Resize(ref base64, 16);
            return BitConverter.ToString(base64).Replace("-", "");
        }
    }

    public IReadonlyObservableList<HardwareId> HardwareIdCandidates { get; }
    public ReactivePropertySlim<HardwareId?> CachedHardwareId { get; }
    public ReactivePropertySlim<HardwareId?> HardwareId { get; }
    public ReadOnlyReactivePropertySlim<string> ComputerId { get; }
    public ReadOnlyReactivePropertySlim<bool> HardwareIdChanged { get; }

    public void Save(HardwareId? hardwareId)
    {
        try
        {
            // A null id or a missing cache path is skipped. Other failures are only logged, so a
            // selection change never throws from here.
            if (hardwareId is null) return;
            var path = _settingManager.CurrentValue.ComputerIdCache.Path;
            if (path is null) return;
            path.AsFilePath().EnsureParentDirectoryExists();
            using var fs = File.Open(path, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
            JsonSerializer.Serialize(fs, hardwareId);
        }
        catch (Exception ex)
        {
            _logger.OnError()?.LogAuthIdStoreReadJsonError(ex);
        }
    }

    /// <summary>
    /// Returns null when no path is set, the file is missing, it holds JSON null, or
    /// deserialization fails. A null result makes the constructor fall back to the first candidate.
    /// </summary>
    public HardwareId? Load()
    {
        try
        {
            var path = _settingManager.CurrentValue.ComputerIdCache.Path;
            if (path is not null && File.Exists(path))
            {
                using var fs = File.OpenRead(path);
                return JsonSerializer.Deserialize<HardwareId>(fs);
            }

            return null;
        }
        catch (Exception ex)
        {
            _logger.OnError()?.LogAuthIdStoreReadJsonError(ex);
            return null;
        }
    }

    /// <summary>
    /// False whenever nothing is cached, even if id is also null; otherwise the result comes from
    /// HardwareId.Equals.
    /// </summary>
    internal static bool IsCachedHardwareId(HardwareId? id, HardwareId? cached)
    {
        return cached is not null && cached.Equals(id);
    }
}
