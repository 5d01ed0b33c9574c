/*
 * Chooses whether a ScrollViewer always handles the wheel or only while its vertical bar shows.
 */
namespace Cydevex.Extensions.WPF.AttachedBehaviors;

public enum ScrollViewerWheelMode
{
    Normal = 0,
    OnlyVisible
}
