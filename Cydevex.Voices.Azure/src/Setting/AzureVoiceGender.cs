namespace Cydevex.Voices.Azure.Setting
{
    /// <summary>
    /// 音声の性別を提供します。
    /// </summary>
    public enum AzureVoiceGender
    {
        /// <summary>
        /// 不明。
        /// </summary>
        None,

        /// <summary>
        /// 男性の音声。
        /// </summary>
        Male,

        /// <summary>
        /// 女性の音声。
        /// </summary>
        Female
    }
}
