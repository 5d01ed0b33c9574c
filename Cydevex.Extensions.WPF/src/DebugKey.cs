using System.Windows.Input;

namespace Cydevex.Extensions.WPF;

/// <summary>
/// デバッグキー
/// </summary>
public static class DebugKey
{
    /// <summary>
    /// Debugモードかどうか
    /// </summary>
    public static readonly bool IsDebug;

    /// <summary>
    /// 静的コンストラクタ
    /// </summary>
    static DebugKey()
    {
        // Read once in the static constructor, so only keys held when the type is first touched
        // count.
        var isCtrl = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
        var isShift = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
        // Both Ctrl and Shift must be down; either alone leaves IsDebug false.
        IsDebug = isCtrl && isShift;
    }

    /// <summary>
    /// Debugモードを判定
    /// </summary>
    public static bool Init() => IsDebug;
}
