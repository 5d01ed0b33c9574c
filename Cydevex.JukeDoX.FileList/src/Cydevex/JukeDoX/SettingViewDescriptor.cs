/*
 * Immutable description of one settings view, with its group, order, navigation target,
 * availability and optional nested items.
 */
using Cydevex.Extensions.Modularity;

namespace Cydevex.JukeDoX;
public sealed record SettingViewDescriptor(string Name, SettingViewGroup ViewGroup, int Order, string NavigateTarget, bool ShowInFastSetting,
    IAvailability Availability,
    IReadOnlyList<SettingViewDescriptor>? SubItems = null);
