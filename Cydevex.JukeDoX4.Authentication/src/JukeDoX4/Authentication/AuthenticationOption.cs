using System.IO;
using Cydevex.Extensions.Location;

namespace Cydevex.JukeDoX4.Authentication;

/// <summary>
/// Settings for where licence data is kept and how offline registration is requested.
/// </summary>
public sealed record AuthenticationOption
{
    /// <summary>
    /// JSON file whose "Current" property stores the GUID of the selected licence record.
    /// </summary>
    public SpecialPath DataFile { get; init; } = new(
        Path.Combine(Directories.UserAppLocal, "secret", "auth.json"));

    public SpecialPath ComputerIdCache { get; init; } = new(
        Path.Combine(Directories.UserAppLocal, "secret", "computer-id-cache.json"));

    public string OfflineAuthAddress { get; init; } = "registration-request@vendor.example";

    public bool ShowAuthMessageOnStartup { get; init; } = true;

    /// <summary>
    /// Base address of the licence server, ending in "/". Null keeps the address fixed in
    /// UserActionHttpService.
    /// </summary>
    public string? LicenseServer { get; init; }
}
