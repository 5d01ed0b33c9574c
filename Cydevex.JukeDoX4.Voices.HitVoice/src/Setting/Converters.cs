using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.WPF.Converters;
using Cydevex.Voices.HitVoice.Settings;

namespace Cydevex.JukeDoX4.Voices.HitVoice.Setting
{
	/// <summary>日立『詞』の終端無音挿入時間変換クラス。</summary>
	public sealed class EndPauseConverter : ValueConverterBase<int, TimeSpan>
	{ // EndPauseConverter
		/// <summary>終端無音挿入時間を変換します。</summary>
		/// <param name="value">終端無音挿入時間。</param>
		/// <param name="targetType">変換したい型を表す<see cref="System.Type" />オブジェクト。</param>
		/// <param name="parameter">使用しません。</param>
		/// <param name="culture">カルチャ情報。</param>
		/// <returns><paramref name="value" />を<paramref name="targetType" />に変換したオブジェクト。</returns>
		public override TimeSpan ConvertCore(int value, System.Type targetType, object parameter, CultureInfo culture)
		{ // ConvertCore
			// Both directions go through HitVoiceEndPause, so the mapping between the setting and
			// the time span is defined in one place.
			return HitVoiceEndPause.ToSpan(value);
		} // ConvertCore

		/// <summary>終端無音挿入時間を変換します。</summary>
		/// <param name="value">終端無音挿入時間。</param>
		/// <param name="targetType">変換したい型を表す<see cref="System.Type" />オブジェクト。</param>
		/// <param name="parameter">使用しません。</param>
		/// <param name="culture">カルチャ情報。</param>
		/// <returns><paramref name="value" />を<paramref name="targetType" />に変換したオブジェクト。</returns>
		public override int ConvertBackCore(TimeSpan value, System.Type targetType, object parameter, CultureInfo culture)
		{ // ConvertBackCore
			return HitVoiceEndPause.ToEndPause(value);
		} // ConvertBackCore
	} // EndPauseConverter

	/// <summary>日立『詞』の区切り文字リスト変換クラス。</summary>
	public sealed class HitachiDelimitersToListConverter : ValueConverterBase<HitVoiceDelimiters, IList>
	{
		/// <summary>
		/// The members are read once per process and shared by every instance; Enum.GetValues
		/// orders them by unsigned value, which sets the order of the converted list.
		/// </summary>
		private static readonly IList<HitVoiceDelimiters> Values = System.Enum.GetValues<HitVoiceDelimiters>().ToList();

		/// <summary>区切り文字をリストに変換します。</summary>
		/// <param name="value">区切り文字。</param>
		/// <param name="targetType">変換したい型を表す<see cref="System.Type" />オブジェクト。</param>
		/// <param name="parameter">使用しません。</param>
		/// <param name="culture">カルチャ情報。</param>
		/// <returns><paramref name="value" />を<paramref name="targetType" />に変換したオブジェクト。</returns>
		public override IList ConvertCore(HitVoiceDelimiters value, System.Type targetType, object parameter, CultureInfo culture)
		{ // ConvertCore
			// Every named member whose bits are all set in value is listed, so a member combining
			// several flags appears alongside its parts. A new list is built on each call.
			return Values.Where(e => value.HasFlag(e)).ToList();
		} // ConvertCore

		/// <summary>リストを区切り文字に変換します。</summary>
		/// <param name="value">区切り文字のリスト。</param>
		/// <param name="targetType">変換したい型を表す<see cref="System.Type" />オブジェクト。</param>
		/// <param name="parameter">使用しません。</param>
		/// <param name="culture">カルチャ情報。</param>
		/// <returns><paramref name="value" />を<paramref name="targetType" />に変換したオブジェクト。</returns>
		public override HitVoiceDelimiters ConvertBackCore(IList value, System.Type targetType, object parameter, CultureInfo culture)
		{ // ConvertBackCore
			// A null or empty list maps to no delimiters instead of reaching Aggregate, which needs at
			// least one element.
			if (value.IsNullOrEmpty())
			{
				return default;
			}
			else
			{
				// OfType drops entries that are not HitVoiceDelimiters, and OR makes duplicates or
				// overlapping members harmless.
				return value.OfType<HitVoiceDelimiters>().Select(x => x).Aggregate((x, y) => x | y);
			}
		} // ConvertBackCore
	} // HitachiDelimitersToListConverter
} // Cydevex.JukeDoX4.Voices.HitVoice.Setting
