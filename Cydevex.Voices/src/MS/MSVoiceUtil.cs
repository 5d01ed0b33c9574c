/*
 * Maps prompt element values onto engine ranges: the rate is shifted down by 10 and clamped to
 * -10..10, and the volume is clamped to 0..100.
 */
namespace Cydevex.Voices.MS
{
  internal static class MSVoiceUtil
  {
    public static int GetRate(PromptElement p)
    {
      return GetRate(p.Value);
    }
    public static int GetRate(int v)
    {
      //速度仕様策定当時は中央が0だったらしい。
      //いつの間にか中央が10に屈託もない顔をしてずれている。
      v = v - 10;

      // For example, 25 becomes 15 and is capped to 10, while 3 becomes -7 and passes unchanged.
      if (v < -10)
        v = -10;

      if (v > 10)
        v = 10;

      return v;
    }

    public static int GetVolume(PromptElement p)
    {
      return GetVolume(p.Value);
    }
    public static int GetVolume(int v)
    {

      if (v < 0)
        v = 0;

      if (v > 100)
        v = 100;

      return v;
    }
  }
}
