using Cydevex.Extensions.EnumeratedType;

namespace Cydevex.Extensions.MorphologicalAnalysis.Option
{
	/// <summary>
	///   読み仮名の記述方式を指します。
	/// </summary>
	public enum YomiganaFormat
	{
		/// <summary>
		///   よみがなを通常の形式で記述します。
		/// </summary>
		[EnumDisplayNameAttribute("よみがな")]
		Normal = 0,
		/// <summary>
		///   よみがなを青空文庫形式で記述します。
		/// </summary>
		[EnumDisplayNameAttribute("青空文庫方式")]
		Aozora = 1
	}
}
