/*
 * Gathers workbook-level data from a SpreadsheetDocument: the core properties XML and its elements
 * as Dublin Core or core property values, the sheet entries, pairs of each sheet with its
 * worksheet part, and the shared string table. When a needed part is absent, most methods return
 * null or an empty sequence instead of throwing.
 */
using DocumentFormat.OpenXml.Packaging;
using Cydevex.Documents.Metadata.CoreProperties;
using Cydevex.Documents.Metadata.DC;
using Cydevex.Documents.Xlsx.Types;
using Cydevex.Extensions.Functional;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Linq;

namespace Cydevex.Documents.Xlsx.Extensions;

public static class SpreadsheetDocumentExtension
{
	[RequiresUnreferencedCode("将来的にトリミング可能にする予定---")]
	public static XDocument? ReadMetadataXml(this SpreadsheetDocument document)
	{
		// The using declaration disposes the part stream when the method returns, after
		// XDocument.Load has read it fully.
		using var stream = document.CoreFilePropertiesPart?.GetStream();
		if (stream is null) { return null; }
		return XDocument.Load(stream);
	}

	[RequiresUnreferencedCode("将来的にトリミング可能にする予定---")]
	public static IEnumerable<AnyOf<CoreProperty, DublinCore>>
		ReadProperties(this SpreadsheetDocument document)
	{
		var doc = document.ReadMetadataXml();
		if (doc?.Root is null) { return []; }

		// Elements that neither factory recognises yield null and are dropped here, which leaves a
		// non-nullable sequence.
		return doc.Root.Elements().Select(e => CreateMetadata(e))
			.Where(p => p is not null)
			.OfType<AnyOf<CoreProperty, DublinCore>>();
	}

	[RequiresUnreferencedCode("将来的にトリミング可能にする予定---")]
	private static AnyOf<CoreProperty, DublinCore>? CreateMetadata(XElement element)
	{
		// Dublin Core is tried first, so an element that both factories accept becomes a
		// DublinCore value.
		if (DublinCore.Create(element) is { } dc) { return dc; }
		if (CoreProperty.Create(element) is { } coreProperty) { return coreProperty; }
		return null;
	}

	/// <summary>
	/// Excel ドキュメントから、構成されているシートの情報のリストを取得します。<br/>
	/// UI に表示したり、インデックスから読み込みを実行したい時に役に立ちます。<br/>
	/// Excel ドキュメントに<c>Sheets</c> がない場合は、空のリストを返します。
	/// </summary>
	/// <param name="document"></param>
	/// <returns></returns>
	[RequiresUnreferencedCode("will sure")]
	public static SheetInfo[] GetSheetInfo(this SpreadsheetDocument document)
		=> document.Sheets().Select(sheet => sheet.SheetInfo()).ToArray();

	/// <summary>
	/// Excel ドキュメントから、構成されているシートを取得します。<br/>
	/// Excel ドキュメントに<c>Sheets</c> がない場合は、空のリストを返します。
	/// </summary>
	/// <param name="document"></param>
	/// <returns></returns>
	[RequiresUnreferencedCode("will sure")]
	public static IEnumerable<DocumentFormat.OpenXml.Spreadsheet.Sheet>
		Sheets(this SpreadsheetDocument document)
		=> document.WorkbookPart?.Workbook.Sheets?.Elements<DocumentFormat.OpenXml.Spreadsheet.Sheet>()
		?? [];

	[RequiresUnreferencedCode("will sure")]
	public static IEnumerable<WorkSheetInfo> WorkSheets(this SpreadsheetDocument document, bool respectHidden = false)
	{
		// Being an iterator, this runs only on enumeration, and each enumeration rebuilds the
		// lookup.
		var wbp = document.WorkbookPart;
		if (wbp is null) { yield break; }

		var wsps = wbp.WorksheetParts;
		// Keys each worksheet part by its relationship id in the workbook part, which is the same
		// id a Sheet entry stores, so sheets can be matched to their parts.
		var dict = wsps.ToDictionary(x => wbp.GetIdOfPart(x));

		// Output follows the order of the workbook's Sheet entries. Entries with no id, or whose
		// id matches no worksheet part (such as a chart sheet), are skipped.
		foreach (var sheet in document.Sheets())
		{
			var info = sheet.SheetInfo();
			// 非表示シートの除外設定を尊重
			if (info.IsHidden && respectHidden) { continue; }
			if (info.Id is not { } id) { continue; }
			// 辞書で見つからないのでスキップ
			if (!dict.TryGetValue(id, out var part)) { continue; }
			yield return new WorkSheetInfo(info, part);
		}
	}

	[RequiresUnreferencedCode("will sure")]
	public static DocumentFormat.OpenXml.Spreadsheet.SharedStringTable? SharedStringTable(this SpreadsheetDocument document)
		=> document.WorkbookPart?.SharedStringTablePart?.SharedStringTable;
}
