/*
 * Holds one synthesis input that is either a text fragment or a setting change. The constructor
 * that is called decides which of the two it is. The MemberNotNullWhen attributes let nullable
 * analysis treat Text or Setting as non-null once the matching flag is checked.
 */
using System.Diagnostics.CodeAnalysis;
using Reactive.Bindings;
using Cydevex.Voices.TokenHandlers;
using System.Runtime.CompilerServices;

namespace Cydevex.Voices.Sapi.Synthesize;

public sealed record SapiSynthesizeSource
{
    public SapiSynthesizeSource(string text)
    {
        // Only IsText is set here, so IsSetting stays false and Setting stays null unless an
        // initializer assigns it.
        IsText = true;
        Text = text;
    }

    public SapiSynthesizeSource(SapiSettingDiff setting)
    {
        IsSetting = true;
        Setting = setting;
    }

    public string? Text { get; init; }
    public SapiSettingDiff? Setting { get; init; }

    /// <summary>
    /// <see cref="IsSetting"/> とは同時に有効になりません。
    /// <see cref="Setting"/> を参照する場合には、対象がNULLでないことを確認してください。
    /// </summary>
    [MemberNotNullWhen(true, nameof(Text))]
    public bool IsText { get; }
    /// <summary>
    /// <see cref="IsText"/> とは同時に有効になりません。
    /// <see cref="Text"/> を参照する場合には、対象がNULLでないことを確認してください。
    /// </summary>
    [MemberNotNullWhen(true, nameof(Setting))]
    public bool IsSetting { get; }

}
