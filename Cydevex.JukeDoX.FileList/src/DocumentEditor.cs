/*
 * Holds two string selections as reactive properties. Callers read them through read-only views
 * and change them only through the two Select methods.
 */
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

using Cydevex.Documents.DataModel;
using Cydevex.Documents.Editor;
using Cydevex.Extensions.Reactive;
using Cydevex.SourceGenerators.Disposable;

using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Cydevex.JukeDoX.FileList;

[Disposable("_d")]
public sealed partial class DocumentEditor : IDocumentEditor
{
    private readonly ReactivePropertySlim<string> _editor;
    private readonly ReactivePropertySlim<string> _selector;

    public DocumentEditor(FileListSelector fileListSelector)
    {
        // AddTo(_d) ties both properties to this object's lifetime, so disposing the editor
        // disposes them. Each starts as null.
        _editor = new ReactivePropertySlim<string>().AddTo(_d);
        _selector = new ReactivePropertySlim<string>().AddTo(_d);
    }

    public IReadOnlyReactiveProperty<string> SelectedEditor => _editor;
    public IReadOnlyReactiveProperty<string> SelectedSelector => _selector;

    /// <summary>
    /// Under ReactivePropertySlim's default mode, assigning a value equal to the current one raises
    /// no notification.
    /// </summary>
    public void SelectEditor(string editor) => _editor.Value = editor;
    public void SelectSelector(string selector) => _selector.Value = selector;
}
