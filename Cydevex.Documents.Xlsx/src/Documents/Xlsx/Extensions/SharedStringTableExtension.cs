/*
 * Flattens a shared string table into the readings of all its items, in table order, by applying
 * GetRuby to each direct SharedStringItem child.
 */
using DocumentFormat.OpenXml.Spreadsheet;
using Cydevex.Documents.Xlsx.Types;
using System.Diagnostics.CodeAnalysis;

namespace Cydevex.Documents.Xlsx.Extensions;

[RequiresUnreferencedCode("will sure")]
internal static class SharedStringTableExtension
{
	/// <summary>
	/// Only direct children are enumerated, lazily, in document order.
	/// </summary>
	public static IEnumerable<SharedStringItem> SharedStringItem(this SharedStringTable sharedStringTable)
		=> sharedStringTable.Elements<SharedStringItem>();

	/// <summary>
	/// Rubyを取得します
	/// </summary>
	/// <param name="sharedStringTable"></param>
	/// <returns></returns>
	[RequiresUnreferencedCode("will sure")]
	public static IEnumerable<ExcelRuby> Rubies(this SharedStringTable sharedStringTable)
		=> sharedStringTable.SharedStringItem().SelectMany(x => x.GetRuby());
}
