/*
 * Maps each SmilCompatibility value to the attribute name used for clip start and end in that
 * format.
 */
using System;

namespace Cydevex.Documents.SMIL;

public static class SmilCompatibilityHelper
{
    /// <summary>
    /// Smil1 and Daisy2 share the hyphenated clip-begin; Smil2 and Daisy3 use clipBegin; any other
    /// value throws ArgumentOutOfRangeException.
    /// </summary>
    public static string ClipBegin(this SmilCompatibility self) => self switch
    {
        SmilCompatibility.Smil1 => "clip-begin",
        SmilCompatibility.Daisy2 => "clip-begin",
        SmilCompatibility.Smil2 => "clipBegin",
        SmilCompatibility.Daisy3 => "clipBegin",
        _ => throw new ArgumentOutOfRangeException(nameof(self), self, null)
    };
    public static string ClipEnd(this SmilCompatibility self) => self switch
    {
        SmilCompatibility.Smil1 => "clip-end",
        SmilCompatibility.Daisy2 => "clip-end",
        SmilCompatibility.Smil2 => "clipEnd",
        SmilCompatibility.Daisy3 => "clipEnd",
        _ => throw new ArgumentOutOfRangeException(nameof(self), self, null)
    };
}
