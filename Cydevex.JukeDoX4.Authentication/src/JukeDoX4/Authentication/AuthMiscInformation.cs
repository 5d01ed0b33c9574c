/*
 * Carries the application version and the Windows, host and Windows-user strings, all required at
 * initialization.
 */
namespace Cydevex.JukeDoX4.Authentication;

public sealed class AuthMiscInformation
{
    public required Version Version { get; init; }
    public required string Windows { get; init; }
    public required string Host { get; init; }
    public required string WindowsUser { get; init; }
}
