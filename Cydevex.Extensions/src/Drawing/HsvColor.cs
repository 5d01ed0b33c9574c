/*
 * Immutable HSV color with alpha that converts to RgbColor. H, S and V are required init
 * properties rounded on assignment, H to whole degrees and S and V to three decimals with ties to
 * even, but no range is enforced; A is 255 unless set. ToRgb picks one of six 60-degree sectors
 * and clamps each channel.
 */
using System.Diagnostics.CodeAnalysis;

namespace Cydevex.Extensions.Drawing;

/// <summary>
/// HSV カラー
/// </summary>
public sealed record HsvColor
{
    /// <summary>
    /// 半透明度
    /// </summary>
    private readonly Byte _a;

    /// <summary>
    /// 色相
    /// </summary>
    private readonly Single _h;

    /// <summary>
    /// 彩度
    /// </summary>
    private readonly Single _s;

    /// <summary>
    /// 明度
    /// </summary>
    private readonly Single _v;

    public HsvColor()
    {
        _a = 255;
    }

    /// <summary>
    /// Records use this as the copy constructor for with expressions; [SetsRequiredMembers] lets it
    /// stand in for setting the required H, S and V.
    /// </summary>
    [SetsRequiredMembers]
    private HsvColor(HsvColor original)
    {
        _h = original._h;
        _s = original._s;
        _v = original._v;
        _a = original._a;
    }

    /// <summary>
    /// 半透明度
    /// </summary>
    public Byte A
    {
        get => _a;
        init => _a = value;
    }

    /// <summary>
    /// 色相（0～360）
    /// </summary>
    public required Single H
    {
        get => _h;
        init => _h = (Single)Math.Round(value, 0, MidpointRounding.ToEven);
    }

    /// <summary>
    /// 彩度（0～1.0）
    /// </summary>
    public required Single S
    {
        get => _s;
        init => _s = (Single)Math.Round(value, 3, MidpointRounding.ToEven);
    }

    /// <summary>
    /// 明度（0～1.0）
    /// </summary>
    public required Single V
    {
        get => _v;
        init => _v = (Single)Math.Round(value, 3, MidpointRounding.ToEven);
    }

    /// <summary>
    /// RGB に変換する
    /// </summary>
    public RgbColor ToRgb()
    {
        RgbColor FromRgb(Single fr, Single fg, Single fb)
        {
            fr *= 255;
            fg *= 255;
            fb *= 255;

            // Out-of-range values are clamped, then the cast truncates: a channel of 0.5 gives
            // 127.5 and becomes 127.
            var r = (Byte)(fr < 0 ? 0 : fr > 255 ? 255 : fr);
            var g = (Byte)(fg < 0 ? 0 : fg > 255 ? 255 : fg);
            var b = (Byte)(fb < 0 ? 0 : fb > 255 ? 255 : fb);

            return new RgbColor(A, r, g, b);
        }

        // Example: H = 120, S = 1, V = 1 gives i = 2, f = 0, p = 0, t = 0, so case 2 returns (0,
        // 255, 0); H = 360 wraps to i = 0 with f = 0, giving red.
        var i = (int)(H / 60.0) % 6;
        var f = H / 60f - (int)(H / 60.0);
        var p = V * (1 - S);
        var q = V * (1 - (f * S));
        var t = V * (1 - ((1 - f) * S));
        RgbColor result;
        switch (i)
        {
            case 0:
                result = FromRgb(V, t, p);
                break;
            case 1:
                result = FromRgb(q, V, p);
                break;
            case 2:
                result = FromRgb(p, V, t);
                break;
            case 3:
                result = FromRgb(p, q, V);
                break;
            case 4:
                result = FromRgb(t, p, V);
                break;
            case 5:
                result = FromRgb(V, p, q);
                break;
            // Reached when the sector is negative, e.g. H = -90 gives i = -1, yielding pure red
            // with the color's alpha.
            default:
                result = FromRgb(1, 0, 0);
                break;
        }

        return result;
    }
}
