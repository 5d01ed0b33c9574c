/*
 * Converts a symbol string by greedy longest-prefix matching against one combined table. The
 * static constructor flattens eight notation planes, drops null entries and sorts them by the
 * length of their Hitachi string, longest first. Because of that order, Match returns the longest
 * notation that prefixes the remaining input. GetJPNSequence consumes each match in turn and skips
 * one character whenever nothing matches. Convert concatenates the LandHplus strings of the
 * matched notations.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cydevex.Voices.Phonetic
{
  /// <summary>
  /// 日本語記号列→L&amp;H+音声記号列に変換する音声記号発音用テーブルコンバータ
  /// </summary>
  public class SymToLandHplusPhoneticConverter : IPhoneticConverter
  {

    private static readonly List<JapanesePhoneticNotation> _JPNList ;

    static SymToLandHplusPhoneticConverter()
    {
      // OrderByDescending is a stable sort, so entries with identical Hitachi strings keep their
      // plane order and the first one listed wins.
      _JPNList = JapanesePhoneticNotation.PlaneS1.Concat(JapanesePhoneticNotation.PlaneS2)
        .Concat(JapanesePhoneticNotation.PlaneA1)
        .Concat(JapanesePhoneticNotation.PlaneA2)
        .Concat(JapanesePhoneticNotation.PlaneB1)
        .Concat(JapanesePhoneticNotation.PlaneB2)
        .Concat(JapanesePhoneticNotation.PlaneC1)
        .Concat(JapanesePhoneticNotation.PlaneC2)
        .SelectMany(j => j)
        .Where(j => j != null)
        .OrderByDescending(j => j.Hitachi.Length).ToList();
    }

    public static IList<JapanesePhoneticNotation> JPNList
    {
      get
      {
        return _JPNList;
      }
    }
    /// <summary>
    /// 記号列->音声記号列への変換
    /// </summary>
    /// <param name="sym">記号列</param>
    /// <returns>音声記号列</returns>
    public string Convert(string sym)
    {
      return string.Join("", GetJPNSequence(sym).Select(j => j.LandHplus));
    }

    private IEnumerable<JapanesePhoneticNotation> GetJPNSequence(string sym)
    {
      string ssym = sym;
      // An empty input yields no matches, so Convert returns an empty string.
      while (ssym.Any())
      {
        var m = Match(ssym);
        if (m != null)
        {
          yield return m;
          ssym = ssym.Substring(m.Hitachi.Length);

        }
        else
        {
          // Characters that match no notation are dropped without any marker in the output.
          ssym = ssym.Substring(1);
        }
      }
    }

    private JapanesePhoneticNotation Match(string str)
    {
      foreach (var j in JPNList)
      {
        if (str.StartsWith(j.Hitachi))
        {
          return j;
        }
      }
      return null;
    }
  }
}
