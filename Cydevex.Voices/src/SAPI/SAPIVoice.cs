/*
 * Wraps a System.Speech installed voice as a SAPI-type voice. It exposes the voice's culture and
 * name, plus a display string built from the name, the culture and the gender.
 */
using Cydevex.Voices.MS;
using System.Speech.Synthesis;

namespace Cydevex.Voices.SAPI
{
    public class SAPIVoice : IMSVoice, IVoice
    {
        public SAPIVoice(InstalledVoice iv)
        {
            InstalledVoice = iv;
        }

        public InstalledVoice InstalledVoice { get; }

        public MSVoiceType EngineType => MSVoiceType.SAPI;

        public System.Globalization.CultureInfo Culture => InstalledVoice.VoiceInfo.Culture;

        /// <summary>
        /// The parts are joined with underscores: name V, culture display name C and female gender
        /// give V_C_女性. The culture part follows the current UI language.
        /// </summary>
        public string DisplayName
        {
            get
            {
                var c = Culture.DisplayName;
                var n = IDName;
                var g = GetGenderString(InstalledVoice.VoiceInfo.Gender);
                return $"{n}_{c}_{g}";
            }
        }
        public string IDName
        {
            get
            {
                return InstalledVoice.VoiceInfo.Name;
            }
        }

        /// <summary>
        /// Maps the gender to a Japanese label; any value outside the four listed members gets the
        /// default label.
        /// </summary>
        private static string GetGenderString(VoiceGender g)
        {
            switch (g)
            {
                case VoiceGender.NotSet:
                    return "未設定";
                case VoiceGender.Male:
                    return "男性";
                case VoiceGender.Female:
                    return "女性";
                case VoiceGender.Neutral:
                    return "中性";
                default:
                    return "その他";
            }
        }
    }
}
