/*
 * Shows a modal save dialog for one file list item. It creates the window and content, builds a
 * view model from container-resolved services plus the item and its data, and then blocks in
 * ShowDialog.
 */
using Prism.Ioc;
using Cydevex.Extensions.Processing;
using Cydevex.Extensions.WPF.Prism.Dialogs;
using Cydevex.JukeDoX.FileList;
using Cydevex.Voices;
using Cydevex.Voices.Playback;

namespace Cydevex.JukeDoX4.Exports.Daisy.Dialog;

public class Daisy2Dialog
	: DialogServiceBase<DaisySave, DaisySaveViewModel>
{
	///<inheritdoc />
	public Daisy2Dialog(IContainerExtension containerExtension)
		: base(
			containerExtension: containerExtension)
	{
	}

	public void Show(FileListItem fileListItem)
	{
		// Items with no data value get no dialog. The pattern also binds the non-null value to
		// document.
		if (fileListItem.Data.Value is not { } document)
		{
			return;
		}

		var w = this
			.CreateDialogWindow();

		var c = this
			.CreateDialogContent();

		var vm = new DaisySaveViewModel(
			lockProcessService: this.ContainerExtension.Resolve<ILockProcessService>(),
			readingBuilder: this.ContainerExtension.Resolve<ReadingBuilder>(),
			settingManager: this.ContainerExtension.Resolve<DaisyExportSettingOwner>(),
			fileListItem: fileListItem,
			documentData: document);

		this.Initialize(
			window: w,
			content: c,
			viewModel: vm);

		// ShowDialog blocks until the user closes the window.
		w.ShowDialog();
	}
}
