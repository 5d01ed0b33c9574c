/*
 * Stands for the block separator in a reading; it holds no state, and its text is always
 * FineSpeechReading.FineSpeechSeparatorChar.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Cydevex.Voices.FS.Dictionary;

public sealed class FineSpeechSeparatorReadingElement : ObservableObject, IFineSpeechReadingElement
{
    public string Text => ToString();

    public override string ToString()
    {
        return FineSpeechReading.FineSpeechSeparatorChar;
    }
}
