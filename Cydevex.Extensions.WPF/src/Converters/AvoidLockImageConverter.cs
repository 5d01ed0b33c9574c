/*
 * Loads an image from a bound file path into a frozen WriteableBitmap, so the file is not left
 * open or locked once the bitmap is shown. A missing file, a non-string value or a failed decode
 * gives null, and a failed decode is logged first.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Microsoft.Extensions.Logging;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Logging;

namespace Cydevex.Extensions.WPF.Converters;

[Logging("StaticLogger", "_logger")]
public sealed class AvoidLockImageConverter : IValueConverter
{
    [IgnoreDataMember] private static readonly ILogger StaticLogger = LogManager.CreateLogger("AvoidLockImageConverter");

    [IgnoreDataMember]
    private readonly ILogger<AvoidLockImageConverter> _logger = LogManager.CreateLogger<AvoidLockImageConverter>();

    public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        if (value is string filePath)
        {
            if (!File.Exists(filePath)) return null;

            try
            {
                using var stream = File.OpenRead(filePath);
                // BitmapCacheOption.OnLoad decodes the whole image before the using block disposes
                // the stream. Only the first frame is kept.
                var bitmap = new WriteableBitmap(
                    BitmapDecoder.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad).Frames[0]);
                var item = bitmap;
                // Freezing makes the bitmap read-only and usable from threads other than the one
                // that created it.
                item.Freeze();
                return item;
            }
            catch (Exception ex)
            {
                _logger.OnError()?.LogError(ex, ex.Message);
            }
        }

        return null;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
