/*
 * Pad of symbol buttons; a click raises Inputted carrying the clicked element's Value string.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Cydevex.Extensions;

namespace Cydevex.JukeDoX4.Voices.HitVoice.Symbol;

/// <summary>
/// HitVoiceSymPad.xaml の相互作用ロジック
/// </summary>
public partial class HitVoiceSymPad : UserControl
{
    public HitVoiceSymPad()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Input is produced only when the sender is a Button whose DataContext is a
    /// HitVoiceSymElement; any other click is ignored.
    /// </summary>
    void _Button_OnClick(object sender, RoutedEventArgs e)
    {
        if (sender is Button button)
        {
            if (button.DataContext is Cydevex.Voices.HitVoice.Symbol.HitVoiceSymElement element)
            {
                OnInputted(new EventArgs<string>(element.Value));
            }
        }
    }

    public event EventHandler<EventArgs<string>>? Inputted;

    /// <summary>
    /// With no subscribers the null-conditional call does nothing.
    /// </summary>
    protected virtual void OnInputted(EventArgs<string> e)
    {
        Inputted?.Invoke(this, e);
    }
}
