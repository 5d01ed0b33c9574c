/*
 * Builds a registry from the injected tags that exposes them sorted by GuiPriority, a live subset
 * that text-edit input may offer, and one compiled regex per tag pattern. The subset re-filters
 * whenever the shared function lock or a tag's own NotAllowInput flag changes. Its subscription is
 * kept in _d.
 */
using Microsoft.Extensions.DependencyInjection;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.SourceGenerators.Disposable;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Diagnostics.CodeAnalysis;
using ZLogger;

namespace Cydevex.Extensions.Text.Tags;
[Disposable("_d")]
public sealed partial class TagRegistry : ITagRegistry
{
    readonly CompositeDisposable _d = new();

    public TagRegistry(IReadOnlyList<ITag> tags,ITagFunctionLock functionLock)
    {
        // Keys on each tag's runtime type name, so two tags of the same class make ToDictionary
        // throw; afterwards only Values is read.
        var all=tags.ToDictionary(x => x.GetType().Name, x => x);
        this.Tags= all.Values.OrderBy(x=>x.GuiPriority).ToList().AsReadOnly();
        this.InputAllowedTags = this.Tags.ToDynamicFilteredObservableCollection(
                allow : arg =>
                {
                    //TagFunctionLockが有効なときは使えない
                    if (functionLock.IgnoreTag.Value)
                    {
                        return false;
                    }
                    //NotAllowInputプロパティがtrueの場合は使えない
                    if (arg.NotAllowInput.Value)
                    {
                        return false;
                    }
                    return true;
                },
                update : (t, o) => Observable.Merge(t.NotAllowInput, functionLock.IgnoreTag).Subscribe(
                    b => o.OnNext(t),
                    o.OnError,
                    o.OnCompleted
                )
            ).AddTo(_d);
        // ExplicitCapture captures only named groups; this array follows dictionary order, not the
        // GuiPriority order of Tags, so indexes need not match.
        _regexes= all.Values.Select(x => new System.Text.RegularExpressions.Regex(x.Pattern, System.Text.RegularExpressions.RegexOptions.ExplicitCapture | System.Text.RegularExpressions.RegexOptions.Compiled))
            .ToArray();

    }
    public IReadOnlyList<ITag> Tags { get; }

    // テキストエディット入力で使える候補のみ
    public IReadonlyObservableList<ITag> InputAllowedTags { get; set; }

    readonly System.Text.RegularExpressions.Regex[] _regexes;
    public IEnumerable<System.Text.RegularExpressions.Regex> GetAll() => _regexes;


}
