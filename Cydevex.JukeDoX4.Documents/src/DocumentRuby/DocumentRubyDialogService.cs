/*
 * Opens a non-modal ruby dialog for a document. It resolves the dictionary service from the
 * container, builds the window and content through the base class, and binds a new view model over
 * the document and that dictionary before showing the window.
 */
using Prism.Ioc;
using Prism.Services.Dialogs;
using Cydevex.Documents.DataModel;
using Cydevex.Extensions.WPF.Prism.Dialogs;
using Cydevex.JukeDoX.Dictionary;

namespace Cydevex.JukeDoX4.Documents.DocumentRuby;

public sealed class DocumentRubyDialogService : DialogServiceBase<DocumentRubyControl, DocumentRubyControlViewModel>
{
	public DocumentRubyDialogService(IContainerExtension containerExtension)
		: base(containerExtension)
	{
	}

	public void ShowRubyDialog(IDocumentData documentData)
	{
		IDictionaryService dictionaryService = base.ContainerExtension.Resolve<IDictionaryService>();
		IDialogWindow window = CreateDialogWindow();
		DocumentRubyControl content = CreateDialogContent();
		DocumentRubyControlViewModel dataContext = new DocumentRubyControlViewModel(documentData, dictionaryService);
		Initialize(window, content, dataContext);
		// Show returns at once, so the caller keeps running while the dialog stays open.
		window.Show();
	}
}
