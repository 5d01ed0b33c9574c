/*
 * Classifies engines: SAPI, NUANCE and MSSP count as Microsoft voice engines, and every other
 * value returns false.
 */
namespace Cydevex.Voices
{
    public static class VoiceEngineExtension
    {
        public static bool IsMsVoiceEngine(this VoiceEngine ve)
        {
            switch (ve)
            {
                case VoiceEngine.SAPI:
                case VoiceEngine.NUANCE:
                case VoiceEngine.MSSP:
                    return true;
            }
            return false;
        }
    }
}
