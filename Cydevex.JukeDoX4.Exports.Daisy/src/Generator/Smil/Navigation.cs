/*
 * Immutable record tying a level, name and class to a SmilFilePointer.
 */
namespace Cydevex.JukeDoX4.Exports.Daisy.Generator.Smil;

public sealed record Navigation(int Level, string Name, string Class, SmilFilePointer Smil);
