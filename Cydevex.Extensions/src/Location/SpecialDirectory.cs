/*
 * Named base directories: user roaming, local, temp and profile, each also in an application
 * variant, plus None and Application.
 */
namespace Cydevex.Extensions.Location;

public enum SpecialDirectory
{
    None,
    Application,
    UserRoaming,
    UserLocal,
    UserTemp,
    UserProfile,
    UserRoamingApplication,
    UserLocalApplication,
    UserTempApplication,
    UserProfileApplication,
}
