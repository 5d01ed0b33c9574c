/*
 * Backs a form for creating a new Azure voice connection profile. The name, access key and three
 * endpoint fields are reactive properties, and picking a region rewrites all three endpoints.
 * Local field checks enable or disable the Add command as the user types. Validate and Add both
 * run the local checks first and then a live availability check. Their messages go to separate
 * lists, and Add encrypts the key and stores a new profile only when both checks pass.
 * BusyNotifier is held while either asynchronous run is in progress, and the suggested name is
 * recomputed whenever the profile list emits.
 */
using System.Net.Http;
using System.Reactive.Linq;
using Microsoft.Extensions.Logging;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Reactive.Bindings.Notifiers;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions.Diagnostics;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Options;
using Cydevex.Extensions.Text;
using Cydevex.Voices.Azure.Cloud.Profiles;
using Cydevex.Voices.Azure.Setting;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using System.Runtime.Serialization;
using ZLogger;
using EndPoints = Cydevex.Voices.Azure.Setting.EndPoints;

namespace Cydevex.JukeDoX4.Voices.Azure.Setting;

[Disposable("_d")]
[Logging("StaticLogger", "_logger")]
public sealed partial class AzureVoiceEditViewModel
{
    /// <summary>
    /// Class-wide logger named after this type; the error path in OnAddAsync writes through
    /// _logger.
    /// </summary>
    [IgnoreDataMember]
    private static readonly ILogger StaticLogger = LogManager.CreateLogger(nameof(AzureVoiceEditViewModel));

    /// <summary>
    /// Handed to each temporary profile's availability check during online validation.
    /// </summary>
    private readonly HttpClient _httpClient;
    private readonly IOptionsOwner<AzureVoiceOption> _settingManager;
    /// <summary>
    /// CurrentValue is read on every online check, so a changed configuration applies to the next
    /// run without rebuilding this view model.
    /// </summary>
    private readonly IOptionsOwner<AzureVoiceConfiguration> _configurationManager;

    /// <summary>
    /// Each async run holds a ProcessStart scope that is disposed when the method ends, so the busy
    /// state stays on until the last overlapping run finishes.
    /// </summary>
    public BusyNotifier BusyNotifier { get; } = new();

    public AzureVoiceEditViewModel(
        AzureVoiceCloudProfiles profiles,
        HttpClient httpClient,
        IOptionsOwner<AzureVoiceOption> settingManager,
        IOptionsOwner<AzureVoiceConfiguration> configurationManager
    )
    {
        _httpClient = httpClient;
        _settingManager = settingManager;
        _configurationManager = configurationManager;
        Profiles = profiles;


        //初期プロファイル作成
        Name = new ReactivePropertySlim<string>(ToName(profiles.Profiles)).AddTo(_d);
        // The key starts empty, so the offline rules fail and Add stays disabled until a key is
        // typed.
        AccessKey = new ReactivePropertySlim<string>("").AddTo(_d);
        // The endpoints start from the WestUS2 templates, matching the default SelectedRegion
        // below, so the fields and the region agree before any user action.
        AccessTokenEndPoint = new ReactivePropertySlim<string>(
            string.Format(EndPoints.AccessTokenEndPointTemplate, EndPoints.WestUS2)
        ).AddTo(_d);
        ListVoiceEndPoint = new ReactivePropertySlim<string>(
            string.Format(EndPoints.ListVoiceEndPointTemplate, EndPoints.WestUS2)
        ).AddTo(_d);
        SynthesizeEndPoint = new ReactivePropertySlim<string>(
            string.Format(EndPoints.SynthesizeEndPointTemplate, EndPoints.WestUS2)
        ).AddTo(_d);
        ValidateErrors = new();
        RegisterErrors = new();
        SelectedRegion = new ReactivePropertySlim<string>(EndPoints.WestUS2).AddTo(_d);
        // ReactivePropertySlim pushes its current value on subscribe, so OnRegionChanged runs once
        // right away with WestUS2 and rewrites the same endpoint values.
        SelectedRegion.Subscribe(OnRegionChanged).AddTo(_d);
        ShowAzurePortal = new ReactiveCommand().WithSubscribe(OnShowAzurePortal).AddTo(_d);

        // The profile list is part of canAdd so the duplicate-name rule is re-evaluated when
        // profiles are added elsewhere, not only when a field changes.
        var profilesRoP = Profiles
            .Profiles.ToReadOnlyReactivePropertySlim();
        Validate = new ReactiveCommand().WithSubscribe(OnValidate).AddTo(_d);

        // CombineLatest recomputes ToCanAdd whenever any of the six sources changes, using the
        // latest value of each.
        var canAdd = Name
            .CombineLatest(
                AccessTokenEndPoint,
                ListVoiceEndPoint,
                SynthesizeEndPoint,
                AccessKey,
                profilesRoP,
                ToCanAdd
            )
            .ToReadOnlyReactivePropertySlim()
            .AddTo(_d);
        Add = canAdd.ToReactiveCommand().WithSubscribe(OnAdd).AddTo(_d);

        // Any emission of the profile list overwrites Name with a free default, discarding a name
        // the user typed; after the base name is saved, the field becomes the base name with
        // "(1)".
        profiles.Profiles.ToReadOnlyReactivePropertySlim().Subscribe(obj => Name.Value = ToName(obj)).AddTo(_d);
    }

    public AzureVoiceCloudProfiles Profiles { get; }

    public ReactivePropertySlim<string> Name { get; }
    public ReactivePropertySlim<string> AccessKey { get; }
    public ReactivePropertySlim<string> AccessTokenEndPoint { get; }
    public ReactivePropertySlim<string> ListVoiceEndPoint { get; }
    public ReactivePropertySlim<string> SynthesizeEndPoint { get; }
    public ReactiveCollection<string> ValidateErrors { get; }
    public ReactiveCollection<string> RegisterErrors { get; }
    public ReactivePropertySlim<string> SelectedRegion { get; }
    public ReactiveCommand ShowAzurePortal { get; }
    public ReactiveCommand Validate { get; }
    public ReactiveCommand Add { get; }

    /// <summary>
    /// Picks the first default name not already used by a profile, compared with string.Equals
    /// (ordinal).
    /// </summary>
    private static string ToName(IReadOnlyList<IAzureVoiceCloudProfile> obj)
    {
        var baseName = "新しい接続設定";
        if (!obj.Any(x => x.Name.Equals(baseName)))
        {
            return baseName;
        }

        // Counts upward from 1: if the base name and "(1)" are taken but "(2)" is free, the loop
        // returns the base name with "(2)".
        foreach (var number in Enumerable.Range(1, int.MaxValue))
        {
            var name = string.Concat(baseName, $"({number})");
            if (!obj.Any(x => x.Name.Equals(name)))
            {
                return name;
            }
        }

        // Reached only if every numbered name up to int.MaxValue is taken.
        return baseName;
    }

    private void OnRegionChanged(string region)
    {
        // A null or blank region leaves the endpoints unchanged, so clearing the selection keeps
        // the last usable addresses.
        if (region.IsNotNullOrWhiteSpace())
        {
            AccessTokenEndPoint.Value = string.Format(EndPoints.AccessTokenEndPointTemplate, region);
            ListVoiceEndPoint.Value = string.Format(EndPoints.ListVoiceEndPointTemplate, region);
            SynthesizeEndPoint.Value = string.Format(EndPoints.SynthesizeEndPointTemplate, region);
        }
    }

    private void OnShowAzurePortal()
    {
        // UseShellExecute must be true so the address is opened by the system's default handler;
        // without it .NET tries to run the address as an executable and throws.
        System.Diagnostics.Process.Start(
            new System.Diagnostics.ProcessStartInfo("https://aka.ms/Azure")
            {
                UseShellExecute = true,
            }
        );
    }

    private bool ToCanAdd(
        string name,
        string accessEndPoint,
        string listVoiceEndPoint,
        string synthesizeEndPPoint,
        string accessKey,
        IReadOnlyList<IAzureVoiceCloudProfile> profiles
    )
    {
        // Any() stops at the first failing rule, so the command state only needs one message to
        // turn off.
        return OfflineValidate(
                name,
                accessEndPoint,
                listVoiceEndPoint,
                synthesizeEndPPoint,
                accessKey,
                profiles
            )
            .Any() == false;
    }

    private void OnValidate()
    {
        // The returned task is not awaited, so the command handler returns at once and results
        // arrive through ValidateErrors.
        ValidateAsync().FireAndForget();
    }

    private async Task ValidateAsync()
    {
        using var _ = BusyNotifier.ProcessStart();

        // Clearing first means the list shows only the outcome of this run; the ClearOnScheduler
        // and AddRangeOnScheduler calls queue their changes on the collection's scheduler rather
        // than changing it from this thread.
        ValidateErrors.ClearOnScheduler();
        var offlineErrors = OfflineValidate(
            Name.Value,
            AccessTokenEndPoint.Value,
            ListVoiceEndPoint.Value,
            SynthesizeEndPoint.Value,
            AccessKey.Value,
            Profiles.Profiles.ToReadOnlyList()
        ).ToReadOnlyList();
        if (offlineErrors is { Count: > 0 })
        {
            ValidateErrors.AddRangeOnScheduler(offlineErrors);
            ValidateErrors.AddRangeOnScheduler(new[] { "接続設定に問題があります。保存できません。" });
            return; //クラウド接続許可検証がエラー中は処理しない
        }

        var onlineErrors = await OnlineValidate(
            Name.Value,
            AccessTokenEndPoint.Value,
            ListVoiceEndPoint.Value,
            SynthesizeEndPoint.Value,
            AccessKey.Value,
            Profiles.Profiles.ToReadOnlyList()
        ).ToArrayAsync();
        if (onlineErrors is { Length: > 0 })
        {
            ValidateErrors.AddRangeOnScheduler(onlineErrors);
            ValidateErrors.AddRangeOnScheduler(new[] { "接続設定に問題があります。保存できません。" });
            return;
        }

        // Added only when both checks produced no messages, so exactly one success line is shown.
        ValidateErrors.AddRangeOnScheduler(new[] { "現在の設定は利用可能です。保存が可能です。" });
    }

    private void OnAdd()
    {
        OnAddAsync().FireAndForget();
    }

    private async Task OnAddAsync()
    {
        using var _ = BusyNotifier.ProcessStart();

        // RegisterErrors is kept apart from ValidateErrors so save results don't replace a
        // previous validation report.
        RegisterErrors.ClearOnScheduler();

        // The offline rules run again because field values or the profile list may have changed
        // since canAdd last enabled the command.
        var offlineErrors = OfflineValidate(
            Name.Value,
            AccessTokenEndPoint.Value,
            ListVoiceEndPoint.Value,
            SynthesizeEndPoint.Value,
            AccessKey.Value,
            Profiles.Profiles.ToReadOnlyList()
        ).ToReadOnlyList();
        if (offlineErrors is { Count: > 0 })
        {
            RegisterErrors.AddRangeOnScheduler(offlineErrors);
            RegisterErrors.AddRangeOnScheduler(new[] { "接続設定に問題があります。保存できません。" });
            return;
        }

        var onlineErrors = await OnlineValidate(
            Name.Value,
            AccessTokenEndPoint.Value,
            ListVoiceEndPoint.Value,
            SynthesizeEndPoint.Value,
            AccessKey.Value,
            Profiles.Profiles.ToReadOnlyList()
        ).ToArrayAsync();
        if (onlineErrors is { Length: > 0 })
        {
            RegisterErrors.AddRangeOnScheduler(onlineErrors);
            RegisterErrors.AddRangeOnScheduler(new[] { "接続設定に問題があります。保存できません。" });
            return;
        }

        try
        {
            // The key is stored only in encrypted form. Any exception from building or adding the
            // profile is caught below, so a failed save adds a message instead of escaping the
            // fire-and-forget task.
            var cp = new AzureVoiceCloudProfile(
                Name.Value,
                AccessTokenEndPoint.Value,
                ListVoiceEndPoint.Value,
                SynthesizeEndPoint.Value,
                AzureVoiceCloudProfile.Encrypt(AccessKey.Value)
            );
            Profiles.Add(cp);
        }
        catch (Exception e)
        {
            // OnError() returns null when error logging is off, and the ?. then skips the call.
            _logger
                .OnError()
                ?.ZLogError(e, $"接続設定保存エラー");
            RegisterErrors.AddRangeOnScheduler(new[] { "接続設定の保存に失敗しました。保存時にエラーが発生しました。" });
            return;
        }
        RegisterErrors.AddRangeOnScheduler(new[] { "接続設定を保存しました。" });
    }

    /// <summary>
    /// A lazy iterator that tests every rule and yields one message per failed rule, so a form with
    /// several blank fields gets several messages at once.
    /// </summary>
    private IEnumerable<string> OfflineValidate(
        string name,
        string accessEndPoint,
        string listVoiceEndPoint,
        string synthesizeEndPPoint,
        string accessKey,
        IReadOnlyList<IAzureVoiceCloudProfile> profiles
    )
    {
        //オフラインのチェック
        if (name.IsNullOrWhiteSpace())
        {
            yield return "接続設定名が設定されていません。";
        }

        if (accessEndPoint.IsNullOrWhiteSpace())
        {
            yield return "アクセストークンエンドポイントが設定されていません。";
        }

        if (listVoiceEndPoint.IsNullOrWhiteSpace())
        {
            yield return "音声一覧エンドポイントが設定されていません。";
        }

        if (synthesizeEndPPoint.IsNullOrWhiteSpace())
        {
            yield return "音声合成エンドポイントが設定されていません。";
        }

        if (accessKey.IsNullOrWhiteSpace())
        {
            yield return "アクセスキーが設定されていません。";
        }

        // A name counts as taken when it matches an existing profile under InvariantCulture
        // comparison. Null or blank names are already reported above and match nothing here.
        if (profiles.Any(x => x.Name.Equals(name, StringComparison.InvariantCulture)))
        {
            yield return "同じ名前の接続設定が存在します。";
        }
    }

    /// <summary>
    /// Yields at most one message, the service status, because the sequence ends right after the
    /// first failure.
    /// </summary>
    private async IAsyncEnumerable<string> OnlineValidate(
        string name,
        string accessEndPoint,
        string listVoiceEndPoint,
        string synthesizeEndPPoint,
        string accessKey,
        IReadOnlyList<IAzureVoiceCloudProfile> profiles
    )
    {
        //オンラインのチェック
        {
            var cp = new AzureVoiceCloudProfile(
                name,
                accessEndPoint,
                listVoiceEndPoint,
                synthesizeEndPPoint,
                AzureVoiceCloudProfile.Encrypt(accessKey)
            );

            // Builds a throwaway profile from the typed values and asks it for availability.
            // CancellationToken.None means the check cannot be cancelled from here.
            var availability = await cp.GetAvailability(
                _httpClient,
                _configurationManager.CurrentValue,
                CancellationToken.None
            );
            if (!availability.Available)
            {
                yield return availability.Status;
                yield break;
            }
        }
    }
}
