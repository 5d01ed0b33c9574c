/*
 * Hardware ID sources: the Windows system product UUID, the motherboard serial, or the system
 * drive serial.
 */
using Cydevex.Extensions.EnumeratedType;

namespace Cydevex.Extensions.Diagnostics;

public enum HardwareIdKind
{
    [EnumDisplayName("Windowsから取得")]
    SystemProductUuid,
    
    [EnumDisplayName("マザーボードから取得")]
    BaseBoardSerialNumber,
    
    [EnumDisplayName("SSDから取得")]
    SystemDriveSerialNumber,
}
