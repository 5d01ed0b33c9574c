namespace Cydevex.Documents.Pptx.Editing
{
    /// <summary>
    /// テキストを編集するオプション
    /// </summary>
    public sealed record ShapeTextEditOption
    {
        /// <summary>
        /// テキストをリサイズするかどうか。falseの場合は自動縮小しない。
        /// </summary>
        public bool ResizeText { get; init; }

        /// <summary>
        /// 文字の拡大を許可します。
        /// </summary>
        public bool AllowExpand { get; init; }

        /// <summary>
        /// 文字の縮小を許可します。
        /// </summary>
        public bool AllowShrink { get; init; } = true;

        /// <summary>
        /// 文字の最大拡大倍率。
        /// </summary>
        public float MaxFontResizeRatio { get; init; } = 10.0f;

        /// <summary>
        /// 文字の最少縮小倍率。
        /// </summary>
        public float MinFontResizeRatio { get; init; } = 0.1f;

        /// <summary>
        /// 文字の最大サイズ。
        /// </summary>
        public float MaxFontSize { get; init; } = 400.0f;

        /// <summary>
        /// 文字の最小サイズ。
        /// </summary>
        public float MinFontSize { get; init; } = 6.0f;
    }
}
