using Cydevex.Extensions.EnumeratedType;

namespace Cydevex.Extensions.MorphologicalAnalysis.Option
{
	/// <summary>
	///   振り仮名を生成する方針を指します。
	/// </summary>
	public enum YomiganaTarget
	{
		/// <summary>
		///   漢字のみにふりがなを生成します。
		/// </summary>
		[EnumDisplayNameAttribute("漢字のみ")]
		KanjiOnly = 0,
		/// <summary>
		///   漢字だけでなくひらがなとカタカナにも振り仮名を生成します。
		/// </summary>
		[EnumDisplayNameAttribute("すべて")]
		All = 1,
		/// <summary>
		///   <see cref="KanjiOnly"/> と同じく漢字のみに振り仮名を生成します。
		/// </summary>
		Local = KanjiOnly
	}
}
