/*
 * Holds the form state for creating a key-based Azure Translator connection profile and checks it
 * before adding it to the shared profile collection. The fields start with a generated unused
 * name, a default region and endpoint, and an empty key. CanAdd is recomputed from the latest
 * field values and profile list using only the network-free checks. CheckAsync and AddAsync both
 * clear Errors and run the offline checks, then the online checks against the service, stopping at
 * the first stage that reports problems. AddAsync then stores the profile, and every subscription
 * is held in _d until Dispose.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Text;
using Cydevex.Translators.Azure.Language;
using Cydevex.Translators.Azure.Translation;
using System.Runtime.Serialization;
using Microsoft.Extensions.Logging;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Cydevex.SourceGenerators.Logging;
using ZLogger;

namespace Cydevex.Translators.Azure.Profiles.SdkKey;

/// <summary>
/// SdkKeyAzureTranslatorCloudProfileのエディタです。
/// </summary>
[Cydevex.SourceGenerators.Disposable.Disposable("_d")]
[Logging("StaticLogger", "_logger")]
public sealed partial class SdkKeyAzureTranslatorCloudProfileEditor : ObservableObject, IDisposable
{
    /// <summary>
    /// スタティックロガー
    /// </summary>
    [IgnoreDataMember]
    static readonly ILogger StaticLogger = LogManager.CreateLogger(nameof(SdkKeyAzureTranslatorCloudProfileEditor));

    /// <summary>
    /// インスタンスロガー
    /// </summary>
    [IgnoreDataMember]
    readonly ILogger<SdkKeyAzureTranslatorCloudProfileEditor> _logger = LogManager.CreateLogger<SdkKeyAzureTranslatorCloudProfileEditor>();

    /// <summary>
    /// 破棄フラグ
    /// </summary>
    [IgnoreDataMember]
    bool disposedValue;

    /// <summary>
    /// 破棄リソース
    /// </summary>
    [IgnoreDataMember]
    readonly CompositeDisposable _d = [];

    /// <summary>
    /// Returns the base name when no profile uses it; otherwise it tries the base name with (1),
    /// (2) and so on in order. For example, if the base name and (1) are taken, it returns the (2)
    /// variant. Comparison is ordinal string.Equals, unlike the invariant-culture check in
    /// OfflineValidate.
    /// </summary>
    internal static string GetNewName(IReadOnlyList<IAzureTranslatorCloudProfile> obj)
    {
        string baseName = "新しい接続設定";
        if (!obj.Any(x => x.Name.Equals(baseName)))
        {
            return baseName;
        }
        // Range is enumerated lazily, so the loop stops at the first free candidate; the final
        // return is reached only if every suffix is taken.
        foreach (int num in Enumerable.Range(1, int.MaxValue))
        {
            string newName = $"{baseName}({num})";
            if (!obj.Any(x => x.Name.Equals(newName)))
            {
                return newName;
            }
        }
        return baseName;
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="profiles"></param>
    public SdkKeyAzureTranslatorCloudProfileEditor(AzureTranslatorCloudProfiles profiles)
    {
        Profiles = profiles;

        // Feeds the profile list into CanAdd as its fifth source, so a change to the list re-runs
        // the duplicate-name rule.
        var profsObs = Profiles.Profiles.ToReadOnlyReactivePropertySlim<IAzureTranslatorCloudProfile>();
        Name = new ReactivePropertySlim<string>(GetNewName(profiles.Profiles)).AddTo(_d);
        Region = new ReactivePropertySlim<string>("global").AddTo(_d);
        EndPoint = new ReactivePropertySlim<string>("https://api.cognitive.microsofttranslator.com").AddTo(_d);
        AccessKey = new ReactivePropertySlim<string>("").AddTo(_d);
        Errors = [];
        // CombineLatest emits only once all five sources have produced a value, and CanAdd keeps
        // its initial false until then. It is true only when OfflineValidate yields nothing; the
        // online checks are not part of it.
        CanAdd = Name
                .CombineLatest(
                    Region,
                    EndPoint,
                    AccessKey,
                    profsObs,
                    (name, region, endpoint, key, profs) =>
                    {
                        return !OfflineValidate(name, region, endpoint, key, profs).Any();
                    }
                )
                .ToReadOnlyReactivePropertySlim(false)
                .AddTo(_d);

        // When the profile list changes, Name is replaced with the next unused name, overwriting
        // whatever was typed. After a save, the form therefore moves on to a fresh name.
        profiles.Profiles.ToReadOnlyReactivePropertySlim<IAzureTranslatorCloudProfile>().Subscribe(obj =>
        {
            Name.Value = GetNewName(obj);
        }).AddTo(_d);
    }

    /// <summary>
    /// 接続設定
    /// </summary>
    public AzureTranslatorCloudProfiles Profiles { get; }

    /// <summary>
    /// 名前
    /// </summary>
    public ReactivePropertySlim<string> Name { get; }

    /// <summary>
    /// 地域
    /// </summary>
    public ReactivePropertySlim<string> Region { get; }

    /// <summary>
    /// エンドポイント
    /// </summary>
    public ReactivePropertySlim<string> EndPoint { get; }

    /// <summary>
    /// アクセスキー
    /// </summary>
    public ReactivePropertySlim<string> AccessKey { get; }

    /// <summary>
    /// エラー
    /// </summary>
    public ReactiveCollection<string> Errors { get; }

    /// <summary>
    /// 追加できるかどうかのフラグ
    /// </summary>
    public ReadOnlyReactivePropertySlim<bool> CanAdd { get; }

    /// <summary>
    /// Azureポータルを表示します。
    /// </summary>
    public void ShowAzurePortal()
    {
        // UseShellExecute hands the address to the shell so the default handler opens it.
        Process.Start(new ProcessStartInfo("https://aka.ms/Azure") { UseShellExecute = true });
    }

    /// <summary>
    /// キーを設定します。
    /// </summary>
    /// <param name="key"></param>
    public void SetKey(string key) => AccessKey.Value = key;

    /// <summary>
    /// Network-free checks as a lazy iterator. Each blank or whitespace field yields its own
    /// message, and a name already used by a profile yields one more. All fields blank gives four
    /// messages; an empty sequence means valid.
    /// </summary>
    IEnumerable<string> OfflineValidate(string? name, string? region, string? endpoint, string? accessKey, IReadOnlyList<IAzureTranslatorCloudProfile> profiles)
    {
        if (name.IsNullOrWhiteSpace())
        {
            yield return "接続設定名が設定されていません。";
        }
        if (region.IsNullOrWhiteSpace())
        {
            yield return "地域が設定されていません。";
        }
        if (endpoint.IsNullOrWhiteSpace())
        {
            yield return "エンドポイントが設定されていません。";
        }
        if (accessKey.IsNullOrWhiteSpace())
        {
            yield return "アクセスキーが設定されていません。";
        }
        if (profiles.Any(x => x.Name.Equals(name, StringComparison.InvariantCulture)))
        {
            yield return "同じ名前の接続設定が存在します。";
        }
    }

    /// <summary>
    /// Builds a temporary profile from the raw values, using null-forgiving operators, so callers
    /// run OfflineValidate first. It requests the language list, then translates one character into
    /// "en" with no source language. The first failure yields one message with the service's
    /// Message appended and ends the sequence; if both calls succeed, nothing is yielded.
    /// </summary>
    async IAsyncEnumerable<string> OnlineValidate(string? name, string? region, string? endpoint, string? accessKey)
    {
        var profile = new SdkKeyAzureTranslatorCloudProfile(name!, region!, endpoint!, accessKey!);

        {
            var result = await profile.LanguageAsync(CancellationToken.None);
            if (!result.Succeed)
            {
                yield return "言語一覧が取得できませんでした。 " + result.Message;
                yield break;
            }
        }
        {
            var result = await profile.TranslateAsync("あ", null, "en", CancellationToken.None);
            if (!result.Succeed)
            {
                yield return "翻訳のテスト実行に失敗しました。 " + result.Message;
                yield break;
            }
        }

    }

    /// <summary>
    /// 検査を行います。
    /// </summary>
    public async Task CheckAsync()
    {
        // Errors also serves as the status list. It is cleared first, then receives either the
        // error messages or a single success message.
        Errors.ClearOnScheduler();
        {
            // Takes a snapshot of the profiles as they are when the check runs.
            var errs = OfflineValidate(Name.Value, Region.Value, EndPoint.Value, AccessKey.Value, Profiles.Profiles.ToReadOnlyList()).ToReadOnlyList();
            if (errs is not null && errs.Count > 0)
            {
                Errors.AddRangeOnScheduler(errs);
                return;
            }
        }
        {
            // Runs only after the offline checks pass, so blank fields never reach the service.
            var errs = await OnlineValidate(Name.Value, Region.Value, EndPoint.Value, AccessKey.Value).ToArrayAsync();
            if (errs is not null && errs.Length > 0)
            {
                Errors.AddRangeOnScheduler(errs);
                return;
            }
        }
        // Passing both stages only reports success; nothing is saved here.
        Errors.AddRangeOnScheduler("現在の設定は利用可能です。保存が可能です。");
    }

    /// <summary>
    /// 保存を行います。
    /// </summary>
    public async Task AddAsync()
    {
        // Repeats the CheckAsync sequence, so saving never depends on an earlier check.
        Errors.ClearOnScheduler();
        {
            var errs = OfflineValidate(Name.Value, Region.Value, EndPoint.Value, AccessKey.Value, Profiles.Profiles.ToReadOnlyList()).ToReadOnlyList();
            if (errs is not null && errs.Count > 0)
            {
                Errors.AddRangeOnScheduler(errs);
                return;
            }
        }
        {
            var errs = await OnlineValidate(Name.Value, Region.Value, EndPoint.Value, AccessKey.Value).ToArrayAsync();
            if (errs is not null && errs.Length > 0)
            {
                Errors.AddRangeOnScheduler(errs);
                return;
            }
        }
        try
        {
            var profile = new SdkKeyAzureTranslatorCloudProfile(Name.Value, Region.Value, EndPoint.Value, AccessKey.Value);
            // Adding changes the profile list, which triggers the constructor subscription and
            // resets Name.
            Profiles.Add(profile);
        }
        catch (Exception ex)
        {
            // A failure is logged and shown in Errors instead of being rethrown, so the caller's
            // task still completes normally.
            _logger.OnError()?.ZLogError(ex, $"接続設定保存エラー");
            Errors.AddRangeOnScheduler("接続設定の保存に失敗しました。");
            return;
        }
        Errors.AddRangeOnScheduler("接続設定を保存しました。");
    }

    /// <summary>
    /// 後処理を行います。
    /// </summary>
    public void Dispose()
    {
        // このコードを変更しないでください。クリーンアップ コードを 'Dispose(bool disposing)' メソッドに記述します
        Dispose(disposing: true);
        // Once disposal has run explicitly, the finalizer has nothing left to do.
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// 後処理を行います。
    /// </summary>
    /// <param name="disposing"></param>
    void Dispose(bool disposing)
    {
        // The flag makes repeated Dispose calls, and the later finalizer call, no-ops.
        if (!this.disposedValue)
        {
            // The finalizer passes false and skips _d, because other managed objects may already
            // have been finalized.
            if (disposing)
            {
                _d.Dispose();
            }

            disposedValue = true;
        }
    }

    /// <summary>
    /// ファイナライザ
    /// </summary>
    ~SdkKeyAzureTranslatorCloudProfileEditor()
    {
        // このコードを変更しないでください。クリーンアップ コードを 'Dispose(bool disposing)' メソッドに記述します
        Dispose(disposing: false);
    }
}
