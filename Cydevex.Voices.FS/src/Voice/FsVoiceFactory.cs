/*
 * Holds nine built-in voice templates in a fixed order, each naming its own wave dictionary file
 * at 22050 Hz. It turns the templates a checker accepts into FsVoice records rooted at a base
 * directory. Initialize combines each wave file with a language dictionary and a prosody database
 * shared by every voice, and it checks that all three files exist before yielding the voice.
 */
using Cydevex.Voices;

namespace Cydevex.Voices.FS.Voice;

using Cydevex.Extensions.Text;
using Cydevex.Voices.FS.Auth;

public static class FsVoiceFactory
{
   private const int SampleRate22050 = 22050;

   private static readonly FsVoiceTemplate ゆき
   = new("ゆき", "yuki22FL.5.6.vsd", "高品質女声音声", SampleRate22050);
   private static readonly FsVoiceTemplate さとし =
         new("さとし", "satoshi22FL.5.6.vsd", "高品質男声音声", SampleRate22050);
   private static readonly FsVoiceTemplate たかし =
         new("たかし", "takashi22f.vsd", "男声音声", SampleRate22050);
   private static readonly FsVoiceTemplate けいこ =
         new("けいこ", "keiko22f.vsd", "女声音声", SampleRate22050);
   private static readonly FsVoiceTemplate けいこ喜び =
         new("けいこ(喜び)", "mari22f_delight.vsd", "女声音声(感情表現・喜び)", SampleRate22050);
   private static readonly FsVoiceTemplate けいこ怒り
         = new("けいこ(怒り)", "mari22f_anger.vsd", "女声音声(感情表現・怒り)", SampleRate22050);
   private static readonly FsVoiceTemplate けいこ悲しみ
         = new("けいこ(悲しみ)", "mari22f_dolor.vsd", "女声音声(感情表現・悲しみ)", SampleRate22050);
   private static readonly FsVoiceTemplate けいこ冷たい
         = new("けいこ(冷たい)", "mari22f_grudge.vsd", "女声音声(感情表現・冷たい)", SampleRate22050);
   private static readonly FsVoiceTemplate はじめ =
         new("はじめ", "hajime22f.vsd", "男声音声(子供)", SampleRate22050);

   /// <summary>
   /// Where keeps the fixed order of the parameterless overload and calls the checker once per
   /// template per enumeration.
   /// </summary>
   public static IEnumerable<FsVoiceTemplate> GetTemplates(FsVoiceChecker checker)
   {
      return GetTemplates()
            .Where(x => checker((x)));
   }

   internal static IEnumerable<FsVoiceTemplate> GetTemplates()
   {
      yield return ゆき;
      yield return さとし;
      yield return たかし;
      yield return けいこ;
      yield return けいこ喜び;
      yield return けいこ怒り;
      yield return けいこ悲しみ;
      yield return けいこ冷たい;
      yield return はじめ;
   }

   /// <summary>
   /// Because this is an iterator, the directory checks and the file checks run only when
   /// enumeration starts, not when Initialize is called. Voices yielded before a missing file are
   /// already produced when the FileNotFoundException is thrown.
   /// </summary>
   public static IEnumerable<FsVoice> Initialize(string baseDirectory, FsVoiceChecker mode)
   {
      if (baseDirectory.IsNullOrWhiteSpace()) throw new ArgumentException(nameof(baseDirectory));
      if (!Directory.Exists(baseDirectory)) throw new ArgumentException(nameof(baseDirectory));
      var templates = GetTemplates(mode);

      foreach (var v in templates)
      {
         // These two paths are the same for every template, and only waveDic depends on the
         // template's FileName.
         var langDic = Path.Combine(baseDirectory, "AFS3TL03.DIC");
         var waveDic = Path.Combine(baseDirectory, v.FileName);
         var prosDb = Path.Combine(baseDirectory, "prdbdic3.bin");

         if (!File.Exists(langDic)) throw new FileNotFoundException("言語辞書ファイルが見つかりません。", langDic);
         if (!File.Exists(waveDic)) throw new FileNotFoundException("波形辞書ファイルが見つかりません。", waveDic);
         if (!File.Exists(prosDb)) throw new FileNotFoundException("発音データベースファイルが見つかりません。", prosDb);

         var voice = new FsVoice(v.Name, v.Description, v.SampleRate, langDic, waveDic, prosDb);
         yield return voice;
      }
   }
}
