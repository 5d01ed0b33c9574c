/*
 * Keeps the setting owner's ReadSign string and a list of per-sign checkboxes in step in both
 * directions. A change to any item's Read flag rebuilds ReadSign from all checked items. A change
 * to ReadSign resets every flag from the string. All items and subscriptions are held in _d and
 * released together on Dispose.
 */
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Linq;
using Cydevex.SourceGenerators.Disposable;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Cydevex.Voices.HitVoice.Settings;

namespace Cydevex.Voices.HitVoice.Setting;

/// <summary>
/// 読みきごうの設定を編集するためのObject
/// </summary>
[Disposable("_d")]
public sealed partial class ReadSignEditor: IDisposable
{
    private readonly HitVoiceSettingOwner _settingManager;
    private readonly CompositeDisposable _d = [];
    public ReadSignEditor(HitVoiceSettingOwner settingManager)
    {
        _settingManager = settingManager;
        // One item is made per entry of HitVoiceSigns.SignItemsAll, starting checked when its Kind
        // occurs in the current ReadSign.
        Items = HitVoiceSigns.SignItemsAll.Select(x => new ReadSignEditorItem(x,settingManager.ReadSign.Contains(x.Kind)).AddTo(_d)).ToArray();

        // CombineLatest emits the whole list of (item, flag) pairs whenever any flag changes, so
        // OnNext rebuilds ReadSign from every item instead of patching one kind.
        Items.Select(x => x.Read.Select(r => (x.SignItem,r)))
            .CombineLatest().Subscribe(OnNext).AddTo(_d);
        //ReadSign が変更されたときにEditorも合わせて更新する
        _settingManager.ObserveProperty(x => x.ReadSign, true).Subscribe(OnReadSignChanged).AddTo(_d);
    }
    public IReadOnlyList<ReadSignEditorItem> Items { get; }

    private void OnNext(IList<(SignItem SignItem, bool Read)> list)
    {
        // With kinds "A", "B" and "C" where only "A" and "C" are read, t is JoinString over ["A",
        // "C"], in Items order.
        var t = list.Where(x => x.Read).Select(x => x.SignItem.Kind).JoinString();
        _settingManager.ReadSign = t;
    }

    private void OnReadSignChanged(string readSign)
    {
        foreach (var item in Items)
        {
            item.Read.Value = readSign.Contains(item.Kind);
        }
    }

    /// <summary>
    /// 選択した読み記号グループを選択する
    /// </summary>
    public void OnSelectGroup(string group)
    {
        // Groups are matched by the display-name string from ReadSignEditorItem.Group, so group
        // must be that text and not the SignGroup name.
        foreach (var item in Items)
        {
            if(item.Group == group)
            {
                item.Read.Value = true;
            }
        }
    }

    /// <summary>
    /// 選択した読み記号グループの選択を解除する
    /// </summary>
    public void OnUnselectGroup(string group)
    {
        foreach (var item in Items)
        {
            if (item.Group == group)
            {
                item.Read.Value = false;
            }
        }
    }
}
