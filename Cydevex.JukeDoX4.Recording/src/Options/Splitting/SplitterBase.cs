/*
 * Shared observable state for every splitter kind: the selection flag and the three cut and merge
 * flags. SetProperty raises change notifications only when the new value differs from the stored
 * one, so bindings update when an option is toggled.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Cydevex.JukeDoX4.Recording.Options.Splitting;

public abstract class SplitterBase : ObservableObject
{
    private bool _selected;
    private bool _cutAtStart;
    private bool _cutAtEnd;
    private bool _merge;

    /// <summary> 選ばれているか </summary>
    public bool Selected { get => _selected; set => SetProperty(ref _selected, value); }

    /// <summary> 先頭で分割するか </summary>
    public bool CutAtStart { get => _cutAtStart; set => SetProperty(ref _cutAtStart, value); }

    /// <summary> 末尾で分割するか </summary>
    public bool CutAtEnd { get => _cutAtEnd; set => SetProperty(ref _cutAtEnd, value); }

    /// <summary> 登場順序で連続しているテキストのひと固まりを結合するか </summary>
    public bool Merge { get => _merge; set => SetProperty(ref _merge, value); }
}
