/*
 * Clamps a saved window size and position so a restored window fits the current screens. Size is
 * first capped to the primary screen, resetting the matching coordinate to 0, and then raised to a
 * 480 by 360 minimum. Position is then held between 120 pixels left of and 120 pixels right of the
 * virtual desktop width horizontally, and between 60 pixels above and 60 pixels below its height
 * vertically. Each correction is logged at information level.
 */
using System.Windows;
using Microsoft.Extensions.Logging;
using Cydevex.Extensions.Logging;
using ZLogger;

namespace Cydevex.Extensions.WPF;

/// <summary>
/// Width/Height/Left/TopをImport/Exportするためのユーティリティ
/// </summary>
public static class WindowSizeUtility
{
    /// <summary>
    /// Every log call goes through OnInformation()?., so a message is only built when that call
    /// returns non-null.
    /// </summary>
    private static readonly ILogger? Logger = LogManager.CreateLogger(nameof(WindowSizeUtility));

    /// <summary>
    /// Import/Exportで読み書きした値をアプリケーションの実体に反映できる量に修正する。
    /// </summary>
    /// <param name="width">元のWidth</param>
    /// <param name="height">元のHeight</param>
    /// <param name="left">元のLeft</param>
    /// <param name="top">元のTop</param>
    /// <returns>修正後の値</returns>
    public static (double width, double height, double left, double top) FixWindowSize(double width, double height, double left, double top)
    {
        Logger.OnInformation()?.ZLogInformation($"Primary screen size: width {SystemParameters.PrimaryScreenWidth} height {SystemParameters.PrimaryScreenHeight}");

        // ウィンドウを表示するプライマリ画面のサイズより大きい場合は、最大サイズに変更する
        if (width > SystemParameters.PrimaryScreenWidth)
        {
            Logger.OnInformation()?.ZLogInformation($"Saved width {width} > screen width {SystemParameters.PrimaryScreenWidth}");
            // Example: a saved width of 2560 on a 1920-wide primary screen becomes 1920, and left
            // becomes 0 so the window starts at the screen's left edge.
            width = SystemParameters.PrimaryScreenWidth;
            left = 0;
        }

        // ウィンドウを表示するプライマリ画面のサイズより大きい場合は、最大サイズに変更する
        if (height > SystemParameters.PrimaryScreenHeight)
        {
            Logger.OnInformation()?.ZLogInformation($"Saved height {height} > screen height {SystemParameters.PrimaryScreenHeight}");
            height = SystemParameters.PrimaryScreenHeight;
            top = 0;
        }

        Logger.OnInformation()?.ZLogInformation($"Virtual screen size: width {SystemParameters.VirtualScreenWidth} height {SystemParameters.VirtualScreenHeight}");

        // 小さすぎる場合は、最小サイズに変更する
        if (width < 480)
        {
            Logger.OnInformation()?.ZLogInformation($"Saved width {width} < 480");
            // The minimums run after the screen cap, so on a primary screen narrower than 480 the
            // final width is 480, wider than that screen.
            width = 480;
        }
        if (height < 360)
        {
            Logger.OnInformation()?.ZLogInformation($"Saved height {height} < 360");
            height = 360;
        }

        // 仮想デスクトップ全体から外れそうな場合は、位置を範囲内に補正する
        if (left < -120)
        {
            Logger.OnInformation()?.ZLogInformation($"Saved left {left} < -120");
            left = -120;
        }
        // With a 3840-wide virtual desktop, a saved left of 5000 becomes 3960; the window's own
        // width plays no part in this bound.
        if (left > SystemParameters.VirtualScreenWidth + 120)
        {
            Logger.OnInformation()?.ZLogInformation($"Saved left {left} < virtual width {SystemParameters.VirtualScreenWidth} +120");
            left = SystemParameters.VirtualScreenWidth + 120;
        }
        if (top < -60)
        {
            Logger.OnInformation()?.ZLogInformation($"Saved top {top} < -60");
            top = -60;
        }
        // Example: with a 1080-high virtual desktop, a saved top of 2000 becomes 1140, and a saved
        // top of -300 was already raised to -60 above.
        if (top > SystemParameters.VirtualScreenHeight + 60)
        {
            Logger.OnInformation()?.ZLogInformation($"Saved top {top} < virtual height {SystemParameters.VirtualScreenHeight} +60");
            top = SystemParameters.VirtualScreenHeight + 60;
        }

        return (width, height, left, top);
    }
}
