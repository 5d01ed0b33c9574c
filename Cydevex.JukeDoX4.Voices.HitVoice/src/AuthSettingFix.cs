/*
 * Watches the product grade as pairs of previous and new values. When a grade that had neither the
 * V4 nor the V3 voice function changes to one that has either, it switches the language voice
 * provider to the voice stored in the settings for that version. V4 wins over V3 when the new
 * grade grants both. The subscription lives in _d, so reacting stops only when this object is
 * disposed.
 */
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Authentication;
using Cydevex.JukeDoX4.Authentication.Types;
using Cydevex.Voices;
using Cydevex.Voices.HitVoice;
using Cydevex.Voices.HitVoice.Setting;
using Cydevex.Voices.Setting;
using System;

namespace Cydevex.JukeDoX4.Voices.HitVoice;

/// <summary>
///     VOICEROIDの設定修正（ライセンスに応じて最適なものへ繋ぎ変える）
/// </summary>
[Cydevex.SourceGenerators.Disposable.Disposable("_d")]
public sealed partial class AuthSettingFix : IDisposable
{
    /// <summary>
    ///     VOICEROIDボイスプロバイダ
    /// </summary>
    private readonly HitVoiceVoiceProvider _voiceProvider;

    /// <summary>
    ///     コンストラクタ
    ///     VOICEROID関連のライセンスの内容が変化しており、現状の声と合致しない場合声の変更を行うので注意してください
    /// </summary>
    /// <param name="gradeProvider">グレード状態プロバイダ</param>
    /// <param name="settingManager">VOICEROIDの設定</param>
    /// <param name="voiceProvider">VOICEROIDボイス情報</param>
    /// <param name="languageVoiceProvider">言語ボイス提供（変わった時用）</param>
    public AuthSettingFix(
        IProductGradeProvider<Grade> gradeProvider,
        HitVoiceSettingOwner settingManager,
        HitVoiceVoiceProvider voiceProvider,
        LanguageVoiceProvider languageVoiceProvider
    )
    {
        _voiceProvider = voiceProvider;

        // Pairwise emits only once a second grade value arrives, so each callback compares a real
        // earlier grade with the one replacing it.
        gradeProvider.ProductGrade
           .Pairwise()
           .Subscribe(oldNewPair =>
            {
                // 以前から機能が有効だった場合はスキップ
                if (oldNewPair.OldItem.FunctionVoiceHitvoiceV4 is not 0
                    || oldNewPair.OldItem.FunctionVoiceHitvoiceV3 is not 0
                )
                {
                    // Any nonzero value in the old grade counts as already enabled. For example,
                    // an old V3 of 10 followed by a new V4 of 2 returns here and leaves the
                    // current voice alone.
                    return;
                }

                // Cases are tested in order, so a grade with both values above 0 takes the V4
                // branch. A grade with neither matches no case and changes nothing.
                switch (oldNewPair.NewItem)
                {
                    // V4ライセンスの場合
                    case { FunctionVoiceHitvoiceV4: > 0 }:
                    {
                        // Looks up the voice named by the V4Kind setting. If no voice matches, the
                        // language voice stays as it was.
                        HitVoiceInfo? v4info = voiceProvider.GetVoice(settingManager.CurrentValue.V4Kind);

                        if (v4info is not null)
                        {
                            languageVoiceProvider.UseVoice(v4info);
                        }

                        break;
                    }
                    // V3ライセンスの場合
                    case { FunctionVoiceHitvoiceV3: > 0 }:
                    {
                        // Same as the V4 branch, but keyed by the V3Kind setting.
                        HitVoiceInfo? v3info = voiceProvider.GetVoice(settingManager.CurrentValue.V3Kind);

                        if (v3info is not null)
                        {
                            languageVoiceProvider.UseVoice(v3info);
                        }

                        break;
                    }
                }
            })
           .AddTo(_d);
    }
}
