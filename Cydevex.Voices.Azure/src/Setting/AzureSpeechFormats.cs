namespace Cydevex.Voices.Azure.Setting
{
    /// <summary>
    /// サーバーから取得する音声ストリームの出力形式を代入するための文字列フィールドを提供します。
    /// </summary>
    public static class AzureSpeechFormats
    {
        /// <summary>
        /// 16 ビット、16 KHz、モノラルの raw 形式の PCM 音声ストリームを出力します。
        /// </summary>
        public const string raw_16khz_16bit_mono_pcm = "raw-16khz-16bit-mono-pcm";

        /// <summary>
        /// 16 ビット、24 KHz、モノラルの raw 形式の PCM 音声ストリームを出力します。
        /// </summary>
        public const string raw_24khz_16bit_mono_pcm = "raw-24khz-16bit-mono-pcm";

        /// <summary>
        /// 16 ビット、16 KHz、モノラルの RIFF 形式の PCM 音声ストリームを出力します。
        /// </summary>
        public const string riff_16khz_16bit_mono_pcm = "riff-16khz-16bit-mono-pcm";

        /// <summary>
        /// 16 ビット、24 KHz、モノラルの RIFF 形式の PCM 音声ストリームを出力します。
        /// </summary>
        public const string riff_24khz_16bit_mono_pcm = "riff-24khz-16bit-mono-pcm";

        /// <summary>
        /// 8 ビット、8 KHz、モノラルの mu-law 形式の raw データを出力します。
        /// </summary>
        public const string raw_8khz_8bit_mono_mulaw = "raw-8khz-8bit-mono-mulaw";

        /// <summary>
        /// 8 ビット、8 KHz、モノラルの RIFF mu-law ファイル形式のデータを出力します。
        /// </summary>
        public const string riff_8khz_8bit_mono_mulaw = "riff-8khz-8bit-mono-mulaw";

        /// <summary>
        /// 8 ビット、8 KHz、モノラルの RIFF A-law ファイル形式のデータを出力します。
        /// </summary>
        public const string riff_8khz_8bit_mono_alaw = "riff-8khz-8bit-mono-alaw";

        /// <summary>
        /// 16 KHz ビットレート 128 kbps、モノラルの MP3 音声ファイルを出力します。
        /// </summary>
        public const string audio_16khz_128kbitrate_mono_mp3 = "audio-16khz-128kbitrate-mono-mp3";

        /// <summary>
        /// 16 KHz ビットレート 64 kbps、モノラルの MP3 音声ファイルを出力します。
        /// </summary>
        public const string audio_16khz_64kbitrate_mono_mp3 = "audio-16khz-64kbitrate-mono-mp3";

        /// <summary>
        /// 16 KHz ビットレート 32 kbps、モノラルの MP3 音声ファイルを出力します。
        /// </summary>
        public const string audio_16khz_32kbitrate_mono_mp3 = "audio-16khz-32kbitrate-mono-mp3";

        /// <summary>
        /// 24 KHz ビットレート 160 kbps、モノラルの MP3 音声ファイルを出力します。
        /// </summary>
        public const string audio_24khz_160kbitrate_mono_mp3 = "audio-24khz-160kbitrate-mono-mp3";

        /// <summary>
        /// 24 KHz ビットレート 96 kbps、モノラルの MP3 音声ファイルを出力します。
        /// </summary>
        public const string audio_24khz_96kbitrate_mono_mp3 = "audio-24khz-96kbitrate-mono-mp3";

        /// <summary>
        /// 24 KHz ビットレート 48 kbps、モノラルの MP3 音声ファイルを出力します。
        /// </summary>
        public const string audio_24khz_48kbitrate_mono_mp3 = "audio-24khz-48kbitrate-mono-mp3";

        /// <summary>
        /// 24 KHz、16 ビット、モノラルの OPUS 音声を Ogg 形式の音声ストリームで出力します。
        /// </summary>
        public const string ogg_24khz_16bit_mono_opus = "ogg-24khz-16bit-mono-opus";
    }
}
