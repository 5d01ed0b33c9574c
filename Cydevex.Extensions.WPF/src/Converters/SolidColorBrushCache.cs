using System.Collections.Concurrent;
using System.Windows.Media;

namespace Cydevex.Extensions.WPF.Converters;

/// <summary>
/// 色ごとの SolidColorBrush のキャッシュ
/// </summary>
/// <remarks>
/// The brushes are frozen, so one instance can be shared and used from any thread.
/// </remarks>
public static class SolidColorBrushCache
{
    private static readonly ConcurrentDictionary<Color, Brush> Cache = new();

    public static Brush Get(Color color)
    {
        return Cache.GetOrAdd(color, static c =>
        {
            var brush = new SolidColorBrush(c);
            brush.Freeze();
            return brush;
        });
    }
}

/// <summary>
/// 色と太さごとの Pen のキャッシュ
/// </summary>
public static class SolidColorBrushPenCache
{
    private static readonly ConcurrentDictionary<(Color, double), Pen> Cache = new();

    public static Pen Get(Color color, double thickness = 1)
    {
        return Cache.GetOrAdd((color, thickness), static key =>
        {
            var pen = new Pen(SolidColorBrushCache.Get(key.Item1), key.Item2);
            pen.Freeze();
            return pen;
        });
    }
}
