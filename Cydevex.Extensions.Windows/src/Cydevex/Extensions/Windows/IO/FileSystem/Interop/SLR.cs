namespace Cydevex.Extensions.Windows.IO.FileSystem.Interop;

/// <summary>
/// IShellLinkW.Resolve のフラグ (SLR_FLAGS)
/// </summary>
[Flags]
internal enum SLR : uint {
    SLR_NO_UI = 0x1,
    SLR_ANY_MATCH = 0x2,
}
