using Cydevex.Extensions.EnumeratedType;

namespace Cydevex.Voices.Azure.Setting
{
    /// <summary>
    /// Azure の Text to Speech サービスでの発話時の話速設定を提供します。
    /// </summary>
    public enum SsmlRate
    {
        /// <summary>
        /// 既定値が使われます。
        /// </summary>
        [EnumDisplayName("既定")]
        Default,

        /// <summary>
        /// よりゆっくり。
        /// </summary>
        [EnumDisplayName("より遅い")]
        XSlow,

        /// <summary>
        /// ゆっくり。
        /// </summary>
        [EnumDisplayName("遅い")]
        Slow,

        /// <summary>
        /// 通常。
        /// </summary>
        [EnumDisplayName("通常")]
        Medium,

        /// <summary>
        /// 速め。
        /// </summary>
        [EnumDisplayName("速い")]
        Fast,

        /// <summary>
        /// さらに早め。
        /// </summary>
        [EnumDisplayName("より速い")]
        XFast,
    }
}
