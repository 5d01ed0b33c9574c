/*
 * Pairs one SignItem with a reactive Read flag that ReadSignEditor both observes and sets; the
 * flag belongs to _d and is disposed with the item.
 */
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.EnumeratedType;
using Cydevex.SourceGenerators.Disposable;
using System.Reactive.Disposables;
using Cydevex.Voices.HitVoice.Settings;

namespace Cydevex.Voices.HitVoice.Setting;

[Disposable("_d")]
public sealed partial class ReadSignEditorItem:IDisposable
{
    
    private readonly CompositeDisposable _d = [];
    public ReadSignEditorItem(SignItem signItem, bool initialValue)
    {
        SignItem = signItem;
        Read = new ReactivePropertySlim<bool>(initialValue).AddTo(_d);
    }

    public SignItem SignItem { get; }
    public string Kind => SignItem.Kind;
    /// <summary>
    /// Falls back to an empty string when the group has no display name; ReadSignEditor compares
    /// this text when selecting a group.
    /// </summary>
    public string Group => SignItem.Group.GetDisplayName() ?? "";
    /// <summary>
    /// 読むかどうか
    /// </summary>
    public ReactivePropertySlim<bool> Read { get; }
}
