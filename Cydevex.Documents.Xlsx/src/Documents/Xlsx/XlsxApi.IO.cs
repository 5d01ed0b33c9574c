/*
 * Saves and loads MultiTableDocumentData as .xlsx files. Saving creates the parent directory,
 * overwrites the file and hands tables, metadata and rubies to XlsxApi.Create; loading opens the
 * file twice, once with the Open XML SDK for metadata and rubies and once with ClosedXML for sheet
 * tables.
 */
using System.IO;
using ClosedXML.Excel;
using DocumentFormat.OpenXml.Packaging;
using Cydevex.Documents.DataModel;
using Cydevex.Documents.DataModel.Metadata;
using Cydevex.Documents.DataModel.Ruby;
using Cydevex.Extensions.Collections.Table;
using Cydevex.Extensions.IO;
using Cydevex.SourceGenerators.Logging;

namespace Cydevex.Documents.Xlsx;

[Logging]
public sealed partial class XlsxMultiTableDocumentDataSerializer
{
	public async ValueTask Serialize(string destination, IDocumentData content, CancellationToken cancellationToken)
	{
		if (content is MultiTableDocumentData data)
		{
			await Serialize(destination, data, cancellationToken);
		}
		else
		{
			// Only MultiTableDocumentData is accepted; any other content type throws.
			throw new NotSupportedException();
		}
	}

	public async ValueTask Serialize(string destination, MultiTableDocumentData data, CancellationToken cancellationToken)
	{
		destination.AsFilePath().EnsureParentDirectoryExists();
		// ReadWrite access is needed because Create reopens this same stream for editing after
		// saving.
		await using var fs = new FileStream(destination, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
		XlsxApi.Create(fs,
		               data.TableChapters.Select(x => x.Table),
		               data.Metadata,
		               data.Rubies);
	}

	public ValueTask<MultiTableDocumentData> Deserialize(string source,
	                                                     DocumentOrigin? documentOrigin,
	                                                     CancellationToken cancellationToken)
	{
		documentOrigin ??= new(source);
		var (metadatas, rubies) = SpreadsheetDocument(source);
		var tables = Table(source);

		static IEnumerable<ObservableTable> Table(string source)
		{
			using var workbook = new XLWorkbook(source, new LoadOptions());
			// ToArray runs the lazy GetTables while the workbook is still open; returning the bare
			// sequence would read a disposed workbook.
			return workbook.GetTables().ToArray();
		}

		static (IMetadata[] metadatas, IRuby[] rubies) SpreadsheetDocument(string source)
		{
			using var document  = DocumentFormat.OpenXml.Packaging.SpreadsheetDocument.Open(source, false);
			var       metadatas = document.GetMetaData().ToArray();
			var       rubies    = document.GetRubies().ToArray();
			return (metadatas, rubies);
		}

		// All work runs synchronously; the result is wrapped in an already completed ValueTask.
		return ValueTask.FromResult(new MultiTableDocumentData(documentOrigin, tables, metadatas, rubies));
	}
}
