namespace Cydevex.Extensions.WPF.Views;

/// <summary>
/// フォントサイズ
/// </summary>
public static class FontSize
{
    /// <summary>
    /// 補助テキスト
    /// </summary>
    public static double Caption = 12.0;

    /// <summary>
    /// 標準テキスト
    /// </summary>
    public static double Body = 14.0;

    /// <summary>
    /// 標準テキスト強調
    /// </summary>
    public static double BodyStrong = 14.0;

    /// <summary>
    /// 大標準テキスト
    /// </summary>
    public static double BodyLarge = 18.0;

    /// <summary>
    /// サブタイトル
    /// </summary>
    public static double Subtitle = 20.0;

    /// <summary>
    /// タイトル
    /// </summary>
    public static double Title = 28.0;

    /// <summary>
    /// 大タイトル
    /// </summary>
    public static double TitleLarge = 40.0;

    /// <summary>
    /// ディスプレイサイズのテキスト
    /// </summary>
    public static double Display = 68.0;
}
