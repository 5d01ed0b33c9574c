/*
 * Loads docx files as documents of text chapters. GetCompatibilityAsync reports a match only for
 * existing, supported files. Load first settles a password through TryPassword and then opens the
 * file, either plain or decrypting. It reads metadata and rubies, converts the package to a model
 * with images written under a temp subdirectory, and wraps each chapter's text in an
 * OutlineDocumentData. A refused or cancelled password makes Load return null.
 */
using System.IO;
using System.Reactive.Disposables;
using Microsoft.Extensions.Options;
using Cydevex.Documents.DataModel;
using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Documents.DataModel.Loading;
using Cydevex.Documents.Docx;
using Cydevex.Documents.Docx.ModelConversion;
using Cydevex.Documents.OpenXml.Encryption;
using Cydevex.Extensions.IO;

namespace Cydevex.JukeDoX4.Documents.Docx.Text;

public sealed class DocxAsTextLoader : IDocumentDataLoader
{
	private readonly IOptionsMonitor<DocumentLoadOption> _documentLoaderOptionProvider;
	private readonly CompositeDisposable _d = new CompositeDisposable();
	private readonly IPasswordUserInteraction _passwordUserInteraction;
	private readonly IRetryUserInteraction _retryUserInteraction;
	private readonly OutlineDocumentChapterHandler _outlineDocumentChapterHandler = new OutlineDocumentChapterHandler();
	public DocxAsTextLoader(IOptionsMonitor<DocumentLoadOption> documentLoaderOptionProvider, IPasswordUserInteraction passwordUserInteraction, IRetryUserInteraction retryUserInteraction)
	{
		_documentLoaderOptionProvider = documentLoaderOptionProvider;
		_passwordUserInteraction = passwordUserInteraction;
		_retryUserInteraction = retryUserInteraction;
	}
	public ValueTask<DocumentDataCompatibilities> GetCompatibilityAsync(string path, CancellationToken cancellationToken)
	{
		// A missing or unsupported file yields an empty compatibility set rather than an error.
		if (!File.Exists(path))
		{
			return new ValueTask<DocumentDataCompatibilities>(new DocumentDataCompatibilities());
		}
		if (!DocxApi.IsSupported(path))
		{
			return new ValueTask<DocumentDataCompatibilities>(new DocumentDataCompatibilities());
		}
		DocumentDataCompatibility docCompatibility = new DocumentDataCompatibility(new DocumentOrigin(path, null), 6291456, false);
		return new ValueTask<DocumentDataCompatibilities>(new DocumentDataCompatibilities(docCompatibility));
	}

	/// <summary>
	/// All work runs synchronously, and the ValueTask only wraps the finished result.
	/// </summary>
	public ValueTask<IDocumentData?> Load(DocumentOrigin documentOrigin, CancellationToken cancellationToken)
	{
		string file = documentOrigin.FilePath;
		if (TryPassword(file, out var password))
		{
			using (Stream stream = OpenRead(file, password))
			{
				using (DocumentFormat.OpenXml.Packaging.WordprocessingDocument doc = DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Open(stream, isEditable: false))
				{
					// The subdirectory is named after the file without its extension. For example,
					// report.docx under a temp path T gives T\report. The result of
					// EnsureNotExists, not subDirectory itself, becomes the image directory.
					DirectoryPath subDirectory = PathHelper.AsDirectoryPath(_documentLoaderOptionProvider.CurrentValue.TempDirectory.Path).GetSubDirectory(documentOrigin.FileNameWithoutExtension);
					DirectoryPath destDir = subDirectory.EnsureNotExists();
					// ToArray gathers the results before the using blocks dispose the document.
					var metadata = DocxApi.GetMetaData(doc).ToArray();
					var rubies = DocxApi.GetRubies(doc).ToArray();
					ModelConversionOption option = new ModelConversionOption
					{
						ImageDirectory = destDir
					};
					// Each chapter's text is its ToString output, and its level and title are
					// kept. The three flags are the same for every chapter.
					TextChapterSource[] array = (from x in DocxApi.ConvertToModel(doc, option).EnumerateChapters()
												select new TextChapterSource(x.ToString()!, x.Level, x.Title, false, false, true)).ToArray();
					IDocumentData value = new OutlineDocumentData(documentOrigin, array, metadata, rubies, _outlineDocumentChapterHandler);
					return new ValueTask<IDocumentData?>(value);
				}
			}
		}
		return new ValueTask<IDocumentData?>((IDocumentData?)null);
	}

	/// <summary>
	/// A null password means the file is not encrypted and is read directly; otherwise a decrypting
	/// stream is built.
	/// </summary>
	private Stream OpenRead(string file, string? password)
	{
		if (password == null)
		{
			return File.OpenRead(file);
		}
		return new ReadOnlyEncryptedOpenXmlStream(file, password);
	}

	private bool TryPassword(string file, out string? password)
	{
		// An unencrypted file succeeds at once with a null password and no prompt.
		if (!DocxApi.IsEncrypted(file))
		{
			password = null;
			return true;
		}
		while (true)
		{
			string? text = _passwordUserInteraction.GetPassword("パスワード入力", "ファイル " + file + " を開くにはパスワードが必要です。");
			// A cancelled prompt asks whether to retry. Declining ends with false and a null
			// password.
			if (text == null)
			{
				if (_retryUserInteraction.Retry("パスワードが入力されませんでした。やり直しますか？"))
				{
					continue;
				}
				password = null;
				return false;
			}
			// Only a password that passes verification returns true. A wrong one asks to retry,
			// and declining breaks out to return false.
			if (DocxApi.VerifyPassword(file, text))
			{
				password = text;
				return true;
			}
			if (!_retryUserInteraction.Retry("パスワードが間違っています。やり直しますか？"))
			{
				break;
			}
		}
		password = null;
		return false;
	}
}
