/*
 * Extracts phonetic readings from shared string items. Each PhoneticRun directly under an item
 * becomes an ExcelRuby that pairs the part of the item's plain text it annotates with its reading
 * text.
 */
using DocumentFormat.OpenXml.Spreadsheet;
using Microsoft.Extensions.Primitives;
using Cydevex.Documents.Xlsx.Types;
using System.Diagnostics.CodeAnalysis;

namespace Cydevex.Documents.Xlsx.Extensions;

internal static class SharedStringItemExtension
{
	/// <summary>
	/// <c>SharedStringItem</c>から<see cref="IRuby"/>を取り出す。
	/// </summary>
	/// <remarks>
	/// <para>読み取り方</para>
	/// <para>
	/// <c>SharedStringItem</c>の直下に<c>PhoneticRun</c>がある場合は、<c>PhoneticRun</c>から読み取る。
	/// </para>
	/// </remarks>
	/// <param name="ssi"></param>
	/// <returns></returns>
	[RequiresUnreferencedCode("will sure")]
	public static IEnumerable<ExcelRuby> GetRuby(this SharedStringItem ssi)
	{
		var prs = ssi.Elements<PhoneticRun>().ToArray();
		// Returns early so the base text is not built for items that have no readings.
		if (prs.IsEmpty()) { return []; }

		// The base text joins the Text and Run children only, so the reading runs themselves never
		// appear in the indexes used below.
		var parent = ssi.GetText();
		return prs.Select(p => CreateRuby(p, parent));
	}

	/// <summary>
	/// <c>PhoneticRun</c>から<see cref="IRuby"/>を生成する。
	/// </summary>
	/// <param name="pr"></param>
	/// <param name="rubyBase"></param>
	/// <returns></returns>
	[RequiresUnreferencedCode("will sure")]
	public static ExcelRuby CreateRuby(this PhoneticRun pr, string rubyBase)
	{
		// Missing indexes count as 0; for example, start 1 and end 3 give a two-character segment
		// beginning at index 1 of the base text.
		var begin = (int)(pr.BaseTextStartIndex?.Value ?? 0);
		var end = (int)(pr.EndingBaseIndex?.Value ?? 0);
		var count = end - begin;
		var b = new StringSegment(rubyBase, begin, count);
		var t = pr.InnerText;
		return new ExcelRuby(b, t);
	}

	[RequiresUnreferencedCode("will sure")]
	public static string GetText(this SharedStringItem ssi)
		=> string.Concat(ssi.Elements().Where(e => e is Text || e is Run).Select(e => e.InnerText));
}
