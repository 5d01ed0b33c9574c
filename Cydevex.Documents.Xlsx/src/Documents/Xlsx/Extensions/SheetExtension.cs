/*
 * Reads a workbook Sheet entry's name, relationship id, numeric sheet id and visibility into a
 * SheetInfo, mapping each absent or unset attribute to null.
 */
using DocumentFormat.OpenXml.Spreadsheet;
using Cydevex.Documents.Xlsx.Types;
using System.Diagnostics.CodeAnalysis;

namespace Cydevex.Documents.Xlsx.Extensions;

public static class SheetExtension
{
	[RequiresUnreferencedCode("will sure")]
	public static SheetInfo SheetInfo(this Sheet sheet)
		=> new(sheet.Name(), sheet.Id(), sheet.SheetId(), sheet.State().ToBoolHidden());

	[RequiresUnreferencedCode("will sure")]
	public static string? Name(this Sheet sheet)
		=> sheet.Name is null ? null : sheet.Name.HasValue ? sheet.Name.Value : null;

	[RequiresUnreferencedCode("will sure")]
	public static string? Id(this Sheet sheet)
		=> sheet.Id is null ? null : sheet.Id.HasValue ? sheet.Id.Value : null;

	[RequiresUnreferencedCode("will sure")]
	public static uint? SheetId(this Sheet sheet)
		=> sheet.SheetId is null ? null : sheet.SheetId.HasValue ? sheet.SheetId.Value : null;

	[RequiresUnreferencedCode("will sure")]
	public static SheetStateValues? State(this Sheet sheet)
		=> sheet.State is null ? null : sheet.State.HasValue ? sheet.State.Value : null;

	/// <summary>
	/// Hidden and VeryHidden both count as hidden. A missing state counts as visible, which is the
	/// format's default, and any other value is also treated as visible.
	/// </summary>
	public static bool ToBoolHidden(this SheetStateValues? self)
	{
		return self switch
		{
			SheetStateValues.Visible or null => false,
			SheetStateValues.Hidden or SheetStateValues.VeryHidden => true,
			_ => false,
		};
	}
}
