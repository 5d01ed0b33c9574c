/*
 * Defines a closed set of language entries, each holding a three-letter code, a Japanese display
 * name and a flag for pinyin input. Because the constructor is private, the only instances are the
 * 18 static fields, so entries can be compared by reference. GetLanguages hands these same
 * instances out in a fixed order for listing, and ToString yields the code rather than the display
 * name.
 */
using System.Collections.Generic;

namespace Cydevex.Voices.Phonetic
{
  public class LanguageCode
  {
    /// <summary>
    /// Yields the shared static instances lazily, one per call to MoveNext, without creating new
    /// objects. A field added to the constants region must also be added here, or it will not
    /// appear in the list.
    /// </summary>
    public static IEnumerable<LanguageCode> GetLanguages()
    {
      yield return Arabic;
      yield return AmericanEnglish;
      yield return BritishEnglish;
      yield return ChineseMandarin;
      yield return Dutch;
      yield return French;
      yield return German;
      yield return Hindi;
      yield return HongKongCantonese;
      yield return Indonesian;
      yield return Italian;
      yield return Korean;
      yield return Portuguese;
      yield return Romanian;
      yield return Russian;
      yield return Spanish;
      yield return Swedish;
      yield return Thai;
    }

    #region constants

    public static readonly LanguageCode Arabic = new LanguageCode("ARW","アラビア語");

    public static readonly LanguageCode AmericanEnglish = new LanguageCode("ENU", "英語(米国)");

    public static readonly LanguageCode BritishEnglish = new LanguageCode("ENG", "英語(英国)");

    /// <summary>
    /// Only this entry and HongKongCantonese pass true, so they are the only two that report
    /// PinyinSupported.
    /// </summary>
    public static readonly LanguageCode ChineseMandarin  = new LanguageCode("MNC", "中国語(北京語)",true);

    public static readonly LanguageCode Dutch = new LanguageCode("DUN", "オランダ語");

    public static readonly LanguageCode French = new LanguageCode("FRF", "フランス語");

    public static readonly LanguageCode German = new LanguageCode("GED", "ドイツ語");

    public static readonly LanguageCode Hindi = new LanguageCode("HII", "ヒンディー語");

    public static readonly LanguageCode HongKongCantonese = new LanguageCode("CAH", "広東語(香港)",true);

    public static readonly LanguageCode Indonesian = new LanguageCode("IDI", "インドネシア語");

    public static readonly LanguageCode Italian = new LanguageCode("ITI", "イタリア語");

    public static readonly LanguageCode Korean = new LanguageCode("KOK", "韓国語");

    public static readonly LanguageCode Portuguese = new LanguageCode("PTP", "ポルトガル語");

    public static readonly LanguageCode Romanian = new LanguageCode("ROR", "ルーマニア語");

    public static readonly LanguageCode Russian = new LanguageCode("RUR", "ロシア語");

    public static readonly LanguageCode Spanish = new LanguageCode("SPE", "スペイン語");

    public static readonly LanguageCode Swedish = new LanguageCode("SWS", "スウェーデン語");

    public static readonly LanguageCode Thai  = new LanguageCode("THT", "タイ語");

    #endregion


    /// <summary>
    /// Pinyin support defaults to false, so most entries omit the third argument.
    /// </summary>
    private LanguageCode(string value, string display,bool enablePinyin=false)
    {
      Value = value;
      DisplayString = display;
      PinyinSupported=enablePinyin;
    }

    /// <summary>
    /// 言語コードを取得
    /// </summary>
    public string Value { get; }

    /// <summary>
    /// 表示名を取得
    /// </summary>
    public string DisplayString { get; }

    /// <summary>
    /// 拼音による発音方法を受け付けるかどうか
    /// </summary>
    public bool PinyinSupported { get; }

    /// <summary>
    /// Returns the code, so string formatting of an entry shows values such as ENU and not the
    /// Japanese name.
    /// </summary>
    public override string ToString()
    {
      return Value;
    }
  }
}
