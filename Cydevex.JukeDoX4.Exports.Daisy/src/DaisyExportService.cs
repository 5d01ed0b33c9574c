/*
 * Offers two ways to open the Daisy export dialog: for a file item passed in, or for the file
 * currently selected in the file list. The constructor turns the product grade, the lock process
 * state and the document selection into boolean streams, and combines them with
 * Observables.AllTrue into two streams that are passed to the two procedures. The selection-backed
 * property and both procedures are added to _d, so they are disposed with the service.
 */
#nullable enable

using Microsoft.Extensions.Logging;

using Reactive.Bindings;
using Reactive.Bindings.Extensions;

using Cydevex.Documents.Editor;
using Cydevex.Extensions;
using Cydevex.Extensions.Authentication;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Modularity;
using Cydevex.Extensions.Processing;
using Cydevex.Extensions.Reactive;
using Cydevex.JukeDoX.Export;
using Cydevex.JukeDoX.FileList;
using Cydevex.JukeDoX4.Authentication.Types;
using Cydevex.JukeDoX4.Exports.Daisy.Dialog;
using Cydevex.SourceGenerators.Disposable;

using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;

using ZLogger;

namespace Cydevex.JukeDoX4.Exports.Daisy;

[Disposable("_d")]
public sealed partial class DaisyExportService : IDaisyExportService
{
    private readonly Daisy2Dialog _daisy2Dialog;
    private readonly FileListSelector _fileSelector;
    private readonly IDocumentContext _dataSelector;

    public DaisyExportService(IProductGradeProvider<Grade> gradeProvider, ILockProcessService lockProcessService, Daisy2Dialog daisy2Dialog, FileListSelector fileSelector, IDocumentContext dataSelector)
    {
        (_daisy2Dialog, _fileSelector, _dataSelector) = (daisy2Dialog, fileSelector, dataSelector);

        IObservable<Boolean> isGradeForDaisyFunctionEnable = gradeProvider.ProductGrade.Select(x => x.FunctionExportDaisy);
        IObservable<Boolean> isLockProcessServiceNotRunning = lockProcessService.IsRunning.Select(x => !x);
        // The initial value comes from the current SelectedDocument, so the property holds a
        // correct value before the stream emits again.
        ReadOnlyReactivePropertySlim<Boolean> isDataSelected = dataSelector.SelectedDocument.Select(x => x is not null).ToReadOnlyReactivePropertySlim(!(dataSelector.SelectedDocument.Value is null)).AddTo(_d);

        // This combination leaves out isDataSelected, because ExportFile receives its item as a
        // parameter instead of reading the current selection.
        IObservable<Boolean> oData = Observables.AllTrue(isGradeForDaisyFunctionEnable, isLockProcessServiceNotRunning);
        IObservable<Boolean> oFileItem = Observables.AllTrue(isGradeForDaisyFunctionEnable, isLockProcessServiceNotRunning, isDataSelected);

        ExportFile = new ParameterizedModelProcedure<FileListItem>(oData, ExportFileCore).AddTo(_d);
        ExportSelectedFile = new ModelProcedure(oFileItem, ExportSelectedFileCore).AddTo(_d);
    }
    public ParameterizedModelProcedure<FileListItem> ExportFile { get; }
    public ModelProcedure ExportSelectedFile { get; }
    public void ExportFileCore(FileListItem fileListItem)
    {
	    // An item whose Data is still null does not open the dialog, so calling this does nothing.
	    if (fileListItem.Data.Value is not null)
            _daisy2Dialog.Show(fileListItem);
    }
    public void ExportSelectedFileCore()
    {
	    // Both selections are read again at call time, because either may have changed since the
	    // enablement stream last emitted.
	    if (_fileSelector.Selected.Value is { } fileListItem && _dataSelector.SelectedDocument.Value is not null)
		    _daisy2Dialog.Show(fileListItem);
    }
}
