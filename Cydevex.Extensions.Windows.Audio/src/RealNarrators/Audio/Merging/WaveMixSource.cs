/*
 * Immutable record pairing an array of file paths with a time offset.
 */
namespace Cydevex.RealNarrators.Audio.Merging;


using NAudio.Wave;
using Cydevex.Extensions.IO;


/// <summary>
/// Record equality compares the array by reference, not by its contents.
/// </summary>
public sealed record WaveMixSource(
    FilePath[] Wave,
    TimeSpan Offset);
