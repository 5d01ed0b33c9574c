/*
 * Pairs a text segment with ruby text; null segment text gives an empty base.
 */
using Microsoft.Extensions.Primitives;
using Cydevex.Documents.DataModel.Ruby;

namespace Cydevex.Documents.Xlsx.Types;

public sealed record ExcelRuby(StringSegment StringSegment, string RubyContent) : IRuby
{
	public string RubyBase => StringSegment.Value ?? "";
}
