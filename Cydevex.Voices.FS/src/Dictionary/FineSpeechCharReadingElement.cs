/*
 * Holds one character of a reading with its accent flag and a high-pitch flag, both raising change
 * notifications; its text adds ’ when the character carries the accent.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using Cydevex.Extensions.Collections;
using Cydevex.Extensions.Text;

namespace Cydevex.Voices.FS.Dictionary;

public sealed partial class FineSpeechCharReadingElement : ObservableObject, IFineSpeechReadingElement
{
    public FineSpeechCharReadingElement(string str, bool hasAccent = false)
    {
        // Only the first UTF-16 character of str is kept, and an empty string makes Substring
        // throw.
        Char = str.Substring(0, 1);
        HasAccent = hasAccent;
    }

    public string Char { get; }

    [ObservableProperty] private bool _hasAccent;

    [ObservableProperty] private bool _isHighPosition;

    public string Text => ToString();

    public override string ToString()
    {
        return HasAccent ? Char + "’" : Char;
    }
}
