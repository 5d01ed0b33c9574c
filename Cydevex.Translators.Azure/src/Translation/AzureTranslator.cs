/*
 * Translates text through the selected Azure cloud profile and keeps one reactive availability
 * state. Each change of the function lock's Enabled flag or the selected profile runs OnNext,
 * which obtains an AzureAvailability from ToAzureAvailability and writes it to
 * InternalAvailability. Status and Available are read-only projections of that single property.
 * Translate depends on Available, the profile's language list, TextProcessor and
 * TranslationResultParser in turn, returning an empty string on any failure.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Options;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.Translators.Azure.Profiles;
using Cydevex.Translators.Azure.Settings;

namespace Cydevex.Translators.Azure.Translation;

/// <summary>
/// Microsoft Azure を使用した翻訳処理を提供するクラス\
/// エンドポイント、リージョン、キーの登録を行った場合は、
/// プロパティ Available が true になり、すぐに翻訳処理を実行できる状態になる\
/// 翻訳の処理は非同期メソッドの Translate で実行される\
/// 
/// 更新しないと設定が反映されません。
/// 
/// 解放忘れに注意。
/// 生成側で解放処理を作成。
/// </summary>
[Disposable]
public sealed partial class AzureTranslator : ITranslator
{
    private readonly IAzureTranslationFunctionLock _functionLock;
    private readonly IOptionsOwner<AzureTranslatorSetting> _settingManager;
    /// <summary>
    /// Raised by each OnNext call so that only the latest check may publish its result.
    /// </summary>
    private int _availabilityVersion;

    public AzureTranslator(
        IAzureTranslationFunctionLock functionLock,
        AzureTranslatorCloudProfiles profiles,
        IOptionsOwner<AzureTranslatorSetting> settingManager,
        TranslationTextProcessor textProcessor)
    {
        _functionLock = functionLock;
        _settingManager = settingManager;
        Profiles = profiles;
        TextProcessor = textProcessor;

        // Starts from the current value, which is ("" , false) at construction, so Status and
        // Available hold a value before any check completes.
        Status = InternalAvailability.Select(x => x.Status)
            .ToReadOnlyReactivePropertySlim(InternalAvailability.Value.Status).AddTo(_d);

        Available = InternalAvailability.Select(x => x.Available)
            .ToReadOnlyReactivePropertySlim(InternalAvailability.Value.Available).AddTo(_d);

        // CombineLatest emits only once both sources have a value, then on each change of either;
        // every emission starts a new availability check.
        functionLock.Enabled.CombineLatest(Profiles.SelectedProfile)
            .Subscribe(tuple => OnNext(tuple.Item1, tuple.Item2))
            .AddTo(_d);
    }

    /// <summary>
    /// リージョン情報を含むプロファイルを取得する
    /// </summary>
    public AzureTranslatorCloudProfiles Profiles { get; }

    /// <summary>
    /// Initialized at declaration, so it already exists when the constructor body adds
    /// subscriptions to it.
    /// </summary>
    [IgnoreDataMember]
    private readonly CompositeDisposable _d = [];

    /// <summary>
    /// テキスト処理を取得する
    /// </summary>
    public TranslationTextProcessor TextProcessor { get; }

    /// <summary>
    /// 内部で使用するための Availability\
    /// Available と Status に関わる変更をすべて統括するためのプロパティ
    /// </summary>
    public ReactivePropertySlim<AzureAvailability> InternalAvailability { get; } =
        new(new AzureAvailability(false, ""));

    /// <summary>
    /// ステータスを取得する\
    /// プロパティは反応性を持っている
    /// </summary>
    public IReadOnlyReactiveProperty<string> Status { get; }

    /// <summary>
    /// 利用可能かどうかを取得する\
    /// プロパティは反応性を持っている
    /// </summary>
    public IReadOnlyReactiveProperty<bool> Available { get; }

    /// <summary>
    /// 再検証する。\
    /// 現在の設定をもとに再度AccessTokenの有効性を検証する。
    /// </summary>
    public void Validate() => OnNext(_functionLock.Enabled.Value, Profiles.SelectedProfile.Value);

    /// <summary>
    /// 非同期で翻訳を実施する
    /// </summary>
    /// <param name="text">翻訳対象のテキスト</param>
    /// <param name="translateTo">翻訳言語</param>
    /// <param name="translateFrom">翻訳元言語.nullの場合は自動的に判別する.</param>
    /// <param name="cancellationToken">中断操作</param>
    public async ValueTask<string> Translate(
        string text,
        LanguageTag translateTo,
        LanguageTag translateFrom,
        CancellationToken cancellationToken)
    {
        // Failures never throw here; an unavailable state, a missing profile, a failed language
        // lookup or an unmatched target each yield "".
        if (!Available.Value) return "";

        var profile = Profiles.SelectedProfile.Value;
        if (profile is null) return "";

        var l = await profile.LanguageAsync(cancellationToken);
        if (!l.Succeed) return "";

        var languages = l.Translated;

        // from stays null when translateFrom is null; to must match an entry in the profile's
        // language list.
        var from = translateFrom is null ? null : languages.Match(translateFrom);
        var to = languages.Match(translateTo);

        if (to is null) return "";

        // The text goes out as HTML source, and the HTML reply is turned back into text on the
        // last line.
        var s = TextProcessor.ToHtmlAzureTranslationSource(text, to, from, cancellationToken);
        var r = await profile.TranslateAsync(s, from?.Value, to.Value, cancellationToken);

        if (!r.Succeed) return "";

        return TranslationResultParser.ParseHtml(r.Translated);
    }

    /// <summary>
    /// 受け取った情報をもとに、Azureの利用可否情報を更新する
    /// </summary>
    /// <param name="enabled"></param>
    /// <param name="profile"></param>
    private async void OnNext(bool enabled, IAzureTranslatorCloudProfile profile)
    {
        // Example: calls A then B get versions 1 and 2; if A finishes after B, A reads 2, which
        // differs from 1, and drops its result, so B's stays.
        var version = Interlocked.Increment(ref _availabilityVersion);
        var status = await ToAzureAvailability(enabled, profile);
        if (version != Volatile.Read(ref _availabilityVersion)) return;
        InternalAvailability.Value = status;
    }

    /// <summary>
    /// 受け取った情報をもとに、Azureの利用可否情報に変換する。
    /// </summary>
    /// <param name="enabled">function locksによって算出した機能の有効化のフラグ</param>
    /// <param name="profile">選択されているプロファイル</param>
    /// <returns>利用可否を示す情報</returns>
    private ValueTask<AzureAvailability> ToAzureAvailability(
        bool enabled,
        IAzureTranslatorCloudProfile profile)
    {
        // Checked in order: a disabled feature, then a missing profile, each answered at once with
        // a fixed status; only otherwise is the profile asked, with no cancellation.
        if (!enabled) return ValueTask.FromResult(new AzureAvailability(false, "この製品グレードではサポートされていません。"));
        if (profile is null) return ValueTask.FromResult(new AzureAvailability(false, "有効な接続設定が存在しません。"));

        return profile.GetAvailability(CancellationToken.None);
    }
}
