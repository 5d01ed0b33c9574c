/*
 * Holds every encode profile the user can pick: the seven built-in profiles come first, followed
 * by the saved user-defined ones. OfType drops saved entries that are null. Removal and saving
 * both tell user profiles apart by checking whether a profile is in the built-in array.
 */
using System.Collections.ObjectModel;
using Cydevex.Extensions.Audio.Recording;
using Cydevex.Extensions.Windows.Audio.Recording;

namespace Cydevex.JukeDoX4.Recording.Setting;

/// <summary>
/// 録音形式の一覧です。組み込みの形式の後にユーザー定義の形式が並びます。
/// ユーザー定義の形式は <see cref="RecordingSetting.UserDefinedEncodeProfiles"/> に保存します。
/// </summary>
public sealed class EncodeProfiles : ObservableCollection<IEncodeProfile>
{
    private static readonly IEncodeProfile[] BuiltIn =
    [
        MediaFoundationMp3EncodeProfile.Mp3Default,
        MediaFoundationMp3EncodeProfile.Mp3Best,
        MediaFoundationAacEncodeProfile.AacPreferred,
        MediaFoundationWmaEncodeProfile.WmaDefault,
        MediaFoundationWmaEncodeProfile.WmaBest,
        WaveEncodeProfile.WavDefault,
        WaveEncodeProfile.WavCd,
    ];

    private readonly RecordingSettingOwner _setting;

    public EncodeProfiles(RecordingSettingOwner setting)
        : base(BuiltIn.Concat((setting.UserDefinedEncodeProfiles ?? []).OfType<IEncodeProfile>()))
    {
        _setting = setting;
    }

    /// <summary>
    /// 組み込みの形式は削除できません。
    /// </summary>
    public bool CanRemove(IEncodeProfile profile)
    {
        // A profile passes only if it is in this list and is not built in. This check removes
        // nothing itself.
        return !BuiltIn.Contains(profile) && Contains(profile);
    }

    public void Save()
    {
        _setting.UserDefinedEncodeProfiles = this.Where(x => !BuiltIn.Contains(x)).ToArray();
        _setting.Save();
    }
}
