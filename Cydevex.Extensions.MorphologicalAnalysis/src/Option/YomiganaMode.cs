using Cydevex.Extensions.EnumeratedType;

namespace Cydevex.Extensions.MorphologicalAnalysis.Option
{
	/// <summary>
	///   読み仮名の生成方法を指します。
	/// </summary>
	public enum YomiganaMode
	{
		/// <summary>
		///   既定値によるふりがな化を行います。
		/// </summary>
		[EnumDisplayNameAttribute("既定")]
		Auto = 0,
		/// <summary>
		///   ひらがなに統一したふりがな化を行います。
		/// </summary>
		[EnumDisplayNameAttribute("ひらがな")]
		Hiragana = 1,
		/// <summary>
		///   カタカナに統一したふりがな化を行います。
		/// </summary>
		[EnumDisplayNameAttribute("カタカナ")]
		Katakana = 2
	}
}
