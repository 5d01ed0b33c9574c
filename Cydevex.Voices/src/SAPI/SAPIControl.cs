/*
 * Wraps a System.Speech SpeechSynthesizer so text can be turned into in-memory audio bytes. The
 * constructor collects the enabled installed voices, ordered by their "Vendor" info and then by
 * culture name. If that enumeration throws, initFailed is set and every public synthesis method
 * returns an empty buffer. Each synthesis call takes thislock, splits the text into PromptElements
 * with PromptUtility, and lets SynthData play them into a memory stream. Rate, volume and voice
 * changes are made on the one shared synthesizer, so they carry over into later calls.
 */
using Serilog;
using Cydevex.JukeDoX;
using System;
using System.Linq;
using System.Speech.AudioFormat;
using System.Speech.Synthesis;

namespace Cydevex.Voices.SAPI
{
    using Cydevex.Voices.MS;
    using System.Globalization;
    using System.IO;

    class SAPIControl : IMSVoiceSynth, IDisposable
    {
        readonly SpeechSynthesizer speech;
        /// <summary>
        /// Set only when voice enumeration fails; voices is then an empty array.
        /// </summary>
        readonly bool initFailed;
        readonly SAPIVoice[] voices;
        /// <summary>
        /// Taken by the public methods and again inside SynthData; Monitor locks are reentrant, so
        /// the nested lock on the same thread does not deadlock.
        /// </summary>
        readonly object thislock = new object();

        public SAPIControl(IMSSetting vs)
        {
            this.Setting = vs;
            this.speech = new SpeechSynthesizer();

            try
            {

                this.voices =
                speech.GetInstalledVoices()
                .Where(FilterVoice)
                .OrderBy(Order1)
                .ThenBy(a =>
                {
                    return a.VoiceInfo.Culture.EnglishName;
                })
                .Select(v => new SAPIVoice(v))
                .ToArray();

            }
            catch (Exception e)
            {
                // The failure is logged and swallowed, so construction still succeeds.
                Log.Logger.Here()
                    .Error(e, "");
                this.voices = new SAPIVoice[] { };
                this.initFailed = true;
            }
        }

        /// <summary>
        /// Voices without a "Vendor" entry get the empty string and therefore sort ahead of voices
        /// that have one.
        /// </summary>
        private string Order1(InstalledVoice arg)
        {
            var key = "Vendor";
            string vendor = "";
            if (arg.VoiceInfo.AdditionalInfo.TryGetValue(key, out vendor))
            {
                return vendor;
            }
            return string.Empty;
        }

        private bool FilterVoice(InstalledVoice arg)
        {
            return arg.Enabled;
        }

        /// <summary>
        /// A voice is switched only when a listed voice's IDName equals set.SAPIName exactly.
        /// Otherwise the current voice is kept, while rate and volume are always applied.
        /// </summary>
        private void UpdateSetting(IMSSetting set)
        {
            if (this.initFailed)
                return;

            if (!string.IsNullOrWhiteSpace(set.SAPIName))
            {
                foreach (var v in this.voices)
                {
                    if (v.IDName == set.SAPIName)
                    {
                        this.speech.SelectVoice(v.IDName);
                        break;
                    }
                }
            }

            this.speech.Rate = MSVoiceUtil.GetRate(set.SAPISpeed);
            this.speech.Volume = MSVoiceUtil.GetVolume(set.SAPIVolume);
        }

        /// <summary>
        /// A blank name, or one that matches no listed voice under a current-culture comparison,
        /// falls back to choosing a voice by culture c alone. Any failure is logged and rethrown
        /// with the name attached.
        /// </summary>
        private void SelectVoice(SpeechSynthesizer sp, string name, CultureInfo c)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(name))
                {
                    var v = this.voices.FirstOrDefault(a => StringComparer.CurrentCulture.Equals(a.IDName, name));
                    if (v != null)
                    {
                        sp.SelectVoice(v.IDName);
                        return;
                    }
                }
                sp.SelectVoiceByHints(VoiceGender.NotSet, VoiceAge.NotSet, 0, c);
            }
            catch (Exception e)
            {

                Log.Logger.Here().Error(e, "");
                throw new Exception("SAPI音声選択エラー:" + name, e);
            }
        }

        private PromptElement[] GetPrompt(string str)
        {
            var pu = new PromptUtility();
            var ss = pu.Split(str);
            return ss.ToArray();
        }

        private SynthesizedData SynthData(PromptElement[] pe)
        {
            using (var ms = new MemoryStream())
            {

                lock (this.thislock)
                {
                    // 22050 samples per second at 2 bytes each in mono gives about 44100 bytes per
                    // second of speech.
                    SpeechAudioFormatInfo format = new SpeechAudioFormatInfo(
                        22050,
                        AudioBitsPerSample.Sixteen,
                        AudioChannel.Mono);

                    // SpeakSsml runs synchronously, so once the loop ends, ms holds the audio for
                    // every element in order.
                    speech.SetOutputToAudioStream(ms, format);

                    foreach (var p in pe)
                    {
                        Do(speech, p);
                    }
                }

                SynthesizedData sd = new SynthesizedData();
                ms.Seek(0, SeekOrigin.Begin);
                sd.WaveBuffer = ms.ToArray();
                return sd;
            }
        }

        /// <summary>
        /// Text and Pause are spoken. Speed and Volume only change synthesizer state, which affects
        /// the elements that follow and later calls. Any other element type is ignored.
        /// </summary>
        private void Do(SpeechSynthesizer sp, PromptElement p)
        {
            switch (p.Type)
            {
                case ElementType.Text:
                    {
                        var ssml = GetTextSsml(p);
                        sp.SpeakSsml(ssml);
                        break;
                    }
                case ElementType.Pause:
                    {
                        var ssml = GetBreakSsml(p);
                        sp.SpeakSsml(ssml);
                        break;
                    }
                case ElementType.Speed:
                    {
                        sp.Rate = MSVoiceUtil.GetRate(p);
                        break;
                    }
                case ElementType.Volume:
                    {
                        sp.Volume = MSVoiceUtil.GetVolume(p);
                        break;
                    }
                default: break;

            }
        }

        private string GetTextSsml(PromptElement p)
        {
            // Wrapping the text in the currently selected voice keeps the SSML from switching to a
            // different voice.
            PromptBuilder pb = new PromptBuilder(this.speech.Voice.Culture);
            pb.StartVoice(this.speech.Voice);
            pb.AppendText(p.Text);
            pb.EndVoice();

            return pb.ToXml();
        }

        private string GetBreakSsml(PromptElement p)
        {
            PromptBuilder pb = new PromptBuilder(this.speech.Voice.Culture);
            // p.Value is in seconds; for example, 0.5 produces a 500 ms break.
            pb.AppendBreak(TimeSpan.FromSeconds(p.Value));
            return pb.ToXml();
        }

        #region Dispose
        bool disposedValue = false;

        /// <summary>
        /// Only the synthesizer is released, and only on an explicit Dispose; the finalizer path
        /// just marks the object as disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (this.speech != null)
                    {
                        this.speech.Dispose();
                    }

                }

                disposedValue = true;
            }
        }

        ~SAPIControl()
        {
            // このコードを変更しないでください。クリーンアップ コードを上の Dispose(bool disposing) に記述します。
            Dispose(false);
        }

        // このコードは、破棄可能なパターンを正しく実装できるように追加されました。
        public void Dispose()
        {
            // このコードを変更しないでください。クリーンアップ コードを上の Dispose(bool disposing) に記述します。
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        public IMSSetting Setting
        {
            get;
        }

        public SynthesizedData SynthText(string text)
        {
            if (this.initFailed)
                return new SynthesizedData() { WaveBuffer = new byte[] { } };

            lock (this.thislock)
            {
                PromptElement[] ss = GetPrompt(text);

                return SynthData(ss);
            }
        }

        public SynthesizedData SynthText(string text, CultureInfo c)
        {
            if (this.initFailed)
                return new SynthesizedData() { WaveBuffer = new byte[] { } };

            lock (this.thislock)
            {
                // Passing a null name always makes the voice be chosen by culture hint, replacing
                // any voice set by a previous call.
                SelectVoice(speech, null, c);

                PromptElement[] ss = GetPrompt(text);

                return SynthData(ss);
            }
        }

        public SynthesizedData Synth(IMSReadingSource rs)
        {
            if (this.initFailed)
                return new SynthesizedData() { WaveBuffer = new byte[] { } };

            lock (this.thislock)
            {
                // The start setting applies to the whole text; the end setting is applied
                // afterward, so the next call starts from it.
                UpdateSetting(rs.StartSetting);

                PromptElement[] p = GetPrompt(rs.TextToRead);
                var ss = SynthData(p);

                UpdateSetting(rs.EndSetting);
                return ss;
            }
        }

        public IMSVoice[] GetVoices()
        {
            return this.voices;
        }


        public bool Supports(CultureInfo c)
        {
            // Matches either the exact culture or its parent; for example, a voice with culture
            // en-US supports c = en, but a voice with culture en does not support c = en-US.
            return this.voices.Any(v => v.Culture.Equals(c) || v.Culture.Parent.Equals(c));
        }
    }
}
