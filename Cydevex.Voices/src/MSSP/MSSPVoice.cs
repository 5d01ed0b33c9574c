/*
 * Wraps a Microsoft.Speech installed voice as an IMSVoice that always reports the MSSP engine
 * type. Culture, name and gender are read from the voice's VoiceInfo on each access. DisplayName
 * builds a label from the name, the culture's display name and a Japanese gender word, joined with
 * underscores, while IDName exposes the raw voice name.
 */
using System.Globalization;
using Cydevex.Voices.MS;
using MMSP=Microsoft.Speech.Synthesis;
namespace Cydevex.Voices.MSSP
{
  public class MSSPVoice:IMSVoice
  {
    public MSSPVoice(MMSP.InstalledVoice iv)
    {
      this.InstalledVoice = iv;
    }

    public MMSP.InstalledVoice InstalledVoice
    {
      get;
    }
    public MSVoiceType EngineType
    {
      get
      {
        return MSVoiceType.MSSP;
      }
    }

    public CultureInfo Culture
    {
      get
      {
        return this.InstalledVoice.VoiceInfo.Culture;
      }
    }

    /// <summary>
    /// 表示名を取得
    /// </summary>
    public string DisplayName
    {
      get
      {
        string lang = Culture.DisplayName;
        string idname = IDName;
        string gender = GetGenderString(this.InstalledVoice.VoiceInfo.Gender);
        // A voice named V with a female gender gives "V_<culture display name>_女性", where the
        // culture part follows the current UI language.
        return string.Format("{0}_{1}_{2}", idname, lang, gender);
      }
    }

    public string IDName
    {
      get
      {
        return this.InstalledVoice.VoiceInfo.Name;
      }
    }

    private static string GetGenderString(MMSP.VoiceGender g)
    {
      // Any gender without its own case falls to the default label その他, and the default's position
      // among the cases does not change which label is chosen.
      switch (g)
      {
        case MMSP.VoiceGender.NotSet: return "未設定";
        default: return "その他";
        case MMSP.VoiceGender.Male: return "男性";
        case MMSP.VoiceGender.Female: return "女性";
        case MMSP.VoiceGender.Neutral: return "中性";
      }
    }
  }
}
