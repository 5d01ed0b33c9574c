/*
 * Keeps the editable list of recording splitters and a derived list of the selected ones. The
 * constructor loads the application-defined splitters followed by the saved user-defined ones. It
 * then subscribes so that any add, any remove or any change of a splitter's Selected flag rebuilds
 * SelectedSplitters as a new array. AddSplitter and RemoveSplitter go through their Can checks
 * first, and Save writes back only the user-defined splitters.
 */
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.JukeDoX4.Recording.Setting;
using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.JukeDoX4.Recording.Options.Splitting;

/// <summary>
/// 録音に使う区切りの一覧です。アプリケーション定義の区切りの後にユーザー定義の区切りが並びます。
/// </summary>
[Disposable("_d")]
public sealed partial class RecordingSplitterOption : IDisposable
{
    private readonly RecordingSettingOwner _setting;

    public RecordingSplitterOption(RecordingSettingOwner setting)
    {
        _setting = setting;

        // Saved entries that could not be read come back as null and are skipped.
        Splitters = new ObservableCollection<IRecordingSplitter>(
            RecordingSplitters.ApplicationDefined.Concat((setting.UserDefinedSplitters ?? []).OfType<IRecordingSplitter>()));

        // Starts false, and nothing in this class changes it.
        EnableSplitting = new ReactivePropertySlim<bool>(false).AddTo(_d);
        // Seeded here because the subscription below fires only on later changes: the false passed
        // to ObserveElementProperty skips the current values.
        SelectedSplitters = new ReactivePropertySlim<IReadOnlyList<IRecordingSplitter>>(GetSelectedSplitters()).AddTo(_d);

        // Adding or removing a splitter, or selecting one, rebuilds the selected list.
        Splitters.CollectionChangedAsObservable().Select(_ => Unit.Default)
            .Merge(Splitters.ObserveElementProperty(x => x.Selected, false).Select(_ => Unit.Default))
            .Subscribe(_ => SelectedSplitters.Value = GetSelectedSplitters())
            .AddTo(_d);
    }

    public ObservableCollection<IRecordingSplitter> Splitters { get; }

    public ReactivePropertySlim<bool> EnableSplitting { get; }

    public ReactivePropertySlim<IReadOnlyList<IRecordingSplitter>> SelectedSplitters { get; }

    /// <summary>
    /// 同じ名前の区切りがなければ追加できます。
    /// </summary>
    public bool CanAddSlitter(IRecordingSplitter? splitter)
    {
        // Names must be unique, so a splitter is refused when its Name matches any listed
        // splitter, application-defined or user-defined. A null splitter is also refused.
        return splitter is not null && Splitters.All(x => x.Name != splitter.Name);
    }

    public void AddSplitter(IRecordingSplitter splitter)
    {
        if (CanAddSlitter(splitter))
        {
            Splitters.Add(splitter);
        }
    }

    /// <summary>
    /// ユーザー定義の区切りだけを削除できます。
    /// </summary>
    public bool CanRemoveSlitter(IRecordingSplitter splitter)
    {
        // Only splitters flagged UserDefined pass. Removing one that is not in the list does
        // nothing.
        return splitter.UserDefined;
    }

    public void RemoveSplitter(IRecordingSplitter splitter)
    {
        if (CanRemoveSlitter(splitter))
        {
            Splitters.Remove(splitter);
        }
    }

    /// <summary>
    /// ユーザー定義の区切りを設定に保存します。
    /// </summary>
    public void Save()
    {
        // Replaces the whole saved list, so a user splitter that was removed here drops out of the
        // setting on this save.
        _setting.UserDefinedSplitters = Splitters.Where(x => x.UserDefined).ToArray();
        _setting.Save();
    }

    private IReadOnlyList<IRecordingSplitter> GetSelectedSplitters()
    {
        return Splitters.Where(x => x.Selected).ToArray();
    }
}
