/*
 * Backs an editor for creating a new Azure Translator connection profile, where each input is a
 * reactive property and CanAdd re-runs the offline checks against the current profile list on
 * every change. CheckAsync and AddAsync both clear Errors and run OfflineValidate. Only when that
 * yields nothing do they run OnlineValidate, which calls the service through a temporary profile;
 * any message goes to Errors and ends the flow. AddAsync then builds the profile with the
 * encrypted key and adds it to the shared AzureTranslatorCloudProfiles. Changes to that collection
 * also reset Name to the next unused default.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.Logging;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Text;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Translators.Azure.Profiles;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using ZLogger;
using Cydevex.Extensions.Logging;

namespace Cydevex.Translators.Azure.Profiles.Normal;

[Disposable("_d")]
[Logging("StaticLogger", "_logger")]
public sealed partial class NormalAzureTranslatorCloudProfileEditor : ObservableObject, IDisposable
{
    /// <summary>
    /// Returns the base name if no profile uses it, otherwise the first "base(n)" with n counting
    /// up from 1 that is unused. For example, if the base name and "base(1)" exist, the result is
    /// "base(2)". Names are compared with the default string equality, which is ordinal.
    /// </summary>
    internal static string GetDefaultName(IReadOnlyList<IAzureTranslatorCloudProfile> obj)
    {
        string name = "新しい接続設定";
        if (!obj.Any(x => x.Name.Equals(name))) { return name; }
        foreach (int item in Enumerable.Range(1, int.MaxValue))
        {
            var name2 = name + $"({item})";
            if (!obj.Any(x => x.Name.Equals(name2))) { return name2; }
        }
        return name;
    }

    /// <summary>
    /// インスタンスを初期化します。
    /// </summary>
    /// <param name="profiles">設定一覧</param>
    public NormalAzureTranslatorCloudProfileEditor(AzureTranslatorCloudProfiles profiles)
    {
        Profiles = profiles;
        // The initial name is already unique against the existing profiles, so a fresh editor does
        // not start with the duplicate-name error.
        Name = new ReactivePropertySlim<string>(GetDefaultName(profiles.Profiles)).AddTo(_d);
        // The "global" region is paired with the global access-token and translator endpoints
        // below, so the defaults are consistent with each other.
        Region = new ReactivePropertySlim<string>("global").AddTo(_d);
        AccessTokenEndPoint = new ReactivePropertySlim<string>(EndPoints.GlobalAccessTokenEndPoint).AddTo(_d);
        LanguagesEndPoint = new ReactivePropertySlim<string>(EndPoints.DefaultLanguagesEndPoint).AddTo(_d);
        TranslatorEndPoint = new ReactivePropertySlim<string>(EndPoints.GlobalTranslatorEndPoint).AddTo(_d);
        AccessKey = new ReactivePropertySlim<string>("").AddTo(_d);
        UseAccessToken = new ReactivePropertySlim<bool>().AddTo(_d);
        Errors = new ReactiveCollection<string>();

        // currentProfiles turns the profile collection into a stream, so CanAdd is recomputed when profiles
        // are added or removed. The duplicate-name rule depends on that list.
        var currentProfiles = Profiles.Profiles.ToReadOnlyReactivePropertySlim<IAzureTranslatorCloudProfile>();
        // CombineLatest emits only after every source has a value. ReactivePropertySlim supplies
        // its current value on subscription, so CanAdd is computed immediately and then again on
        // any input or profile change. OfflineValidate yields lazily, so Any() stops at the first
        // failing check.
        CanAdd = Observable.CombineLatest(
            Name,
            Region,
            AccessTokenEndPoint,
            LanguagesEndPoint,
            TranslatorEndPoint,
            AccessKey,
            UseAccessToken,
            currentProfiles,
            (string name,
                        string region,
                        string accessEndPoint,
                        string languageEndPoint,
                        string translateEndPoint,
                        string accessKey,
                        bool useToken,
                        IReadOnlyList<IAzureTranslatorCloudProfile> profs) =>
            !OfflineValidate(name, region, accessEndPoint, languageEndPoint, translateEndPoint, accessKey, useToken, profs).Any())
            .ToReadOnlyReactivePropertySlim().AddTo(_d);

        // Whenever the profile collection changes, including right after AddAsync adds a profile,
        // Name is overwritten with the next free default. Any name the user typed is replaced.
        profiles.Profiles.ToReadOnlyReactivePropertySlim<IAzureTranslatorCloudProfile>().Subscribe(obj => Name.Value = GetDefaultName(obj)).AddTo(_d);
    }
    /// <summary>
    /// 翻訳の接続設定一覧を取得します。
    /// </summary>
    public AzureTranslatorCloudProfiles Profiles { get; }

    /// <summary>
    /// 設定名を取得・設定します。
    /// </summary>
    public ReactivePropertySlim<string> Name { get; }

    /// <summary>
    /// 地域リージョンを取得・設定します。
    /// </summary>
    public ReactivePropertySlim<string> Region { get; }

    /// <summary>
    /// アクセストークンエンドポイントを取得・設定します。
    /// </summary>
    public ReactivePropertySlim<string> AccessTokenEndPoint { get; }

    /// <summary>
    /// 言語一覧エンドポイントを取得・設定します。
    /// </summary>
    public ReactivePropertySlim<string> LanguagesEndPoint { get; }

    /// <summary>
    /// 翻訳エンドポイントを取得・設定します。
    /// </summary>
    public ReactivePropertySlim<string> TranslatorEndPoint { get; }

    /// <summary>
    /// アクセスキーを取得・設定します。
    /// </summary>
    public ReactivePropertySlim<string> AccessKey { get; }

    /// <summary>
    /// アクセストークン利用を取得・設定します。
    /// </summary>
    public ReactivePropertySlim<bool> UseAccessToken { get; }

    /// <summary>
    /// 入力テスト結果を取得します。
    /// </summary>
    public ReactiveCollection<string> Errors { get; }

    /// <summary>
    /// 現在の設定で追加可能かを取得します。
    /// </summary>
    public ReadOnlyReactivePropertySlim<bool> CanAdd { get; }

    /// <summary>
    /// 指定した地域リージョンを設定に反映します。
    /// </summary>
    /// <param name="region">地域リージョン</param>
    public void SetRegion(string region)
    {
        // A null region is stored as an empty string, which OfflineValidate then reports as
        // missing. The two endpoints are derived from the region through EndPoints, while
        // LanguagesEndPoint is left unchanged.
        Region.Value = region ?? "";
        AccessTokenEndPoint.Value = EndPoints.GetAccessTokenEndPoint(region);
        TranslatorEndPoint.Value = EndPoints.GetTranslatorEndPoint(region);
    }

    /// <summary>
    /// AzureのPortalを既定のブラウザで開きます。
    /// </summary>
    public void ShowAzurePortal()
    {
        // UseShellExecute must be true for a URL to open in the default browser on .NET Core and
        // later, where it defaults to false.
        _ = Process.Start(new ProcessStartInfo("https://aka.ms/Azure") { UseShellExecute = true });
    }

    /// <summary>
    /// 指定したアクセスキーを設定に反映します。
    /// </summary>
    /// <param name="key">アクセスキー</param>
    public void SetKey(string key)
    {
        // Setting the value also re-evaluates CanAdd through the CombineLatest subscription.
        AccessKey.Value = key;
    }

    /// <summary>
    /// 現在の入力値を確認します。
    /// </summary>
    /// <returns>タスク</returns>
    public async Task CheckAsync()
    {
        // The OnScheduler variants apply changes on the collection's scheduler, so this can run
        // after awaits without touching the bound collection from another thread.
        Errors.ClearOnScheduler();
        var msgs = OfflineValidate(
            Name.Value,
            Region.Value,
            AccessTokenEndPoint.Value,
            LanguagesEndPoint.Value,
            TranslatorEndPoint.Value,
            AccessKey.Value,
            UseAccessToken.Value,
            Profiles.Profiles.ToReadOnlyList()).ToReadOnlyList();
        // Network checks run only when the offline checks pass, so incomplete input never reaches
        // the service.
        if (msgs != null && msgs.Count > 0)
        {
            Errors.AddRangeOnScheduler(msgs);
            return;
        }
        var errors = await OnlineValidate(
            Name.Value,
            Region.Value,
            AccessTokenEndPoint.Value,
            LanguagesEndPoint.Value,
            TranslatorEndPoint.Value,
            AccessKey.Value,
            UseAccessToken.Value,
            Profiles.Profiles.ToReadOnlyList()).ToArrayAsync();
        if (errors != null && errors.Length > 0)
        {
            Errors.AddRangeOnScheduler(errors);
            return;
        }
        // A success message is added only when both validation stages produced nothing.
        Errors.AddRangeOnScheduler(["現在の設定は利用可能です。保存が可能です。"]);
    }

    /// <summary>
    /// 設定を登録します。
    /// </summary>
    /// <returns>タスク</returns>
    public async Task AddAsync()
    {
        // Validation is repeated here rather than relying on an earlier CheckAsync call, because
        // the inputs or the profile list may have changed since then.
        Errors.ClearOnScheduler();
        var msgs = OfflineValidate(
            Name.Value,
            Region.Value,
            AccessTokenEndPoint.Value,
            LanguagesEndPoint.Value,
            TranslatorEndPoint.Value,
            AccessKey.Value,
            UseAccessToken.Value,
            Profiles.Profiles.ToReadOnlyList()).ToReadOnlyList();
        if (msgs != null && msgs.Count > 0)
        {
            Errors.AddRangeOnScheduler(msgs);
            return;
        }
        var errors = await OnlineValidate(
            Name.Value,
            Region.Value,
            AccessTokenEndPoint.Value,
            LanguagesEndPoint.Value,
            TranslatorEndPoint.Value,
            AccessKey.Value,
            UseAccessToken.Value,
            Profiles.Profiles.ToReadOnlyList()).ToArrayAsync();
        if (errors != null && errors.Length > 0)
        {
            Errors.AddRangeOnScheduler(errors);
            return;
        }
        try
        {
            // The stored profile holds the access key only in encrypted form, through the same
            // Encrypt call used by OnlineValidate.
            var p = new NormalAzureTranslatorCloudProfile(
                Name.Value,
                Region.Value,
                AccessTokenEndPoint.Value,
                LanguagesEndPoint.Value,
                TranslatorEndPoint.Value,
                NormalAzureTranslatorCloudProfile.Encrypt(AccessKey.Value),
                UseAccessToken.Value);
            // Adding the profile changes the collection, which triggers the Name reset in the
            // constructor and re-evaluates CanAdd, so the just-used name now counts as a
            // duplicate.
            Profiles.Add(p);
        }
        catch (Exception ex)
        {
            // Any failure while building or adding the profile is logged with its exception and
            // shown as a single message instead of propagating to the caller.
            _logger.OnError()?.ZLogError(ex, $"接続設定保存エラー");
            Errors.AddRangeOnScheduler(["接続設定の保存に失敗しました。", ]);
            return;
        }
        Errors.AddRangeOnScheduler(["接続設定を保存しました。", ]);
    }

    /// <summary>
    /// ネットワークに接続せず検証します。
    /// </summary>
    /// <param name="name">名前</param>
    /// <param name="region">地域リージョン</param>
    /// <param name="accessEndPoint">アクセストークンエンドポイント</param>
    /// <param name="languageEndPoint">言語一覧エンドポイント</param>
    /// <param name="translateEndPoint">翻訳エンドポイント</param>
    /// <param name="accessKey">アクセスキー</param>
    /// <param name="useToken">アクセストークン利用</param>
    /// <param name="profiles">他の設定</param>
    /// <returns>入力テスト結果</returns>
    public IEnumerable<string> OfflineValidate(
        string name,
        string region,
        string accessEndPoint,
        string languageEndPoint,
        string translateEndPoint,
        string accessKey,
        bool useToken,
        IReadOnlyList<IAzureTranslatorCloudProfile> profiles)
    {
        // Each check is independent, so every failing field yields its own message, in this order.
        if (name.IsNullOrWhiteSpace()) { yield return "接続設定名が設定されていません。"; }
        if (region.IsNullOrWhiteSpace()) { yield return "地域リージョンが設定されていません。"; }
        if (accessEndPoint.IsNullOrWhiteSpace()) { yield return "アクセストークンエンドポイントが設定されていません。"; }
        if (languageEndPoint.IsNullOrWhiteSpace()) { yield return "言語一覧エンドポイントが設定されていません。"; }
        if (translateEndPoint.IsNullOrWhiteSpace()) { yield return "翻訳エンドポイントが設定されていません。"; }
        if (accessKey.IsNullOrWhiteSpace()) { yield return "アクセスキーが設定されていません。"; }
        // The duplicate-name check compares with InvariantCulture, unlike the default equality in
        // GetDefaultName.
        if (profiles.Any(x => x.Name.Equals(name, StringComparison.InvariantCulture))) { yield return "同じ名前の接続設定が存在します。"; }
    }

    /// <summary>
    /// ネットワークに接続して検証します。
    /// </summary>
    /// <param name="name">名前</param>
    /// <param name="region">地域リージョン</param>
    /// <param name="accessEndPoint">アクセストークンエンドポイント</param>
    /// <param name="languageEndPoint">言語一覧エンドポイント</param>
    /// <param name="translateEndPoint">翻訳エンドポイント</param>
    /// <param name="accessKey">アクセスキー</param>
    /// <param name="useToken">アクセストークン利用</param>
    /// <param name="profiles">他の設定</param>
    /// <returns>入力テスト結果</returns>
    public async IAsyncEnumerable<string> OnlineValidate(
        string name,
        string region,
        string accessEndPoint,
        string languageEndPoint,
        string translateEndPoint,
        string accessKey,
        bool useToken,
        IReadOnlyList<IAzureTranslatorCloudProfile> profiles)
    {
        // A throwaway profile is built from the raw inputs so the real request code can be
        // exercised without adding anything to the collection.
        var p = new NormalAzureTranslatorCloudProfile(
            name,
            region,
            accessEndPoint,
            languageEndPoint,
            translateEndPoint,
            NormalAzureTranslatorCloudProfile.Encrypt(accessKey),
            useToken);
        {
            // Both requests always run, even if the language list fails. Each failure yields one
            // message with the result's own Message appended.
            var c = await p.LanguageAsync(CancellationToken.None);
            if (!c.Succeed) { yield return "言語一覧が取得できませんでした。 " + c.Message; }
        }
        {
            // A one-character sample is translated into English with null passed in place of a
            // source language. Only success or failure is inspected.
            var c = await p.TranslateAsync("あ", null, "en", CancellationToken.None);
            if (!c.Succeed) { yield return "翻訳のテスト実行に失敗しました。 " + c.Message; }
        }
    }

}
