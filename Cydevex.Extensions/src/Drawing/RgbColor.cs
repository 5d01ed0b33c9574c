namespace Cydevex.Extensions.Drawing;

/// <summary>
/// RGB カラー
/// </summary>
public sealed record RgbColor(Byte Alpha, Byte Red, Byte Green, Byte Blue);
