/*
 * Exposes two procedures that open the ruby dialog: one takes a file list item as a parameter, the
 * other uses the document currently selected in the document context. The selected-document
 * procedure is enabled only while that document has at least one ruby, tracked reactively from
 * SelectedDocument; the per-item one is always enabled. Both hand the document data to
 * DocumentRubyDialogService and do nothing when no data is available.
 */
using System.Linq;
using System.Reactive.Linq;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Documents.DataModel.Ruby;
using Cydevex.Documents.Editor;
using Cydevex.Extensions.Modularity;
using Cydevex.Extensions.Reactive;
using Cydevex.JukeDoX.Dialog;
using Cydevex.JukeDoX.FileList;
using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.JukeDoX4.Documents.DocumentRuby;

[Disposable("_d")]
public sealed partial class RubyDialogService : IRubyDialogService
{
    private readonly FileListSelector _fileSelector;
    private readonly IDocumentContext _dataSelector;
    private readonly DocumentRubyDialogService _rubyDialogService;

    public RubyDialogService(FileListSelector fileSelector, IDocumentContext dataSelector, DocumentRubyDialogService rubyDialogService)
    {
        _fileSelector = fileSelector;
        _dataSelector = dataSelector;
        _rubyDialogService = rubyDialogService;

        // False when no document is selected or its Rubies is null or empty; the initial value is
        // evaluated from the current selection.
        var enableShowSelectedFileRubyDialog = dataSelector.SelectedDocument
            .Select(x => (x?.Rubies is not null) && x.Rubies.Count > 0)
            .ToReadOnlyReactivePropertySlim(
                (dataSelector.SelectedDocument.Value?.Rubies is not null) && dataSelector.SelectedDocument.Value.Rubies.Count > 0)
            .AddTo(_d);

        // Always enabled, so ShowFileRubyCore has to tolerate items whose Data has no value.
        ShowFileRuby = new ParameterizedModelProcedure<FileListItem>(
                AlwaysTrueReactiveProperty.Instance,
                ShowFileRubyCore)
            .AddTo(_d);

        ShowSelectedFileRuby = new ModelProcedure(
                enableShowSelectedFileRubyDialog,
                ShowSelectedFileRubyCore)
            .AddTo(_d);
    }

    public ParameterizedModelProcedure<FileListItem> ShowFileRuby { get; }

    public ModelProcedure ShowSelectedFileRuby { get; }

    public void ShowSelectedFileRubyCore()
    {
        // Re-checked at run time because the selection may have changed since the enable state was
        // computed.
        if (_dataSelector.SelectedDocument.Value is { } documentData)
        {
            _rubyDialogService.ShowRubyDialog(documentData);
        }
    }

    public void ShowFileRubyCore(FileListItem fileListItem)
    {
        // Items without loaded document data are silently ignored.
        if (fileListItem.Data.Value is { } documentData)
        {
            _rubyDialogService.ShowRubyDialog(documentData);
        }
    }
}
