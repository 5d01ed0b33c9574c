/*
 * Describes one IPA symbol as a single char, alongside its LandHplus and X_SAMPA codes and a
 * description.
 */
namespace Cydevex.Voices.Phonetic
{
    public class IPA
    {
        public char UNICODE { get; private set; }
        public string LandHplus { get; private set; }
        public string X_SAMPA { get; private set; }
        public string Description { get; private set; }
    }
}
