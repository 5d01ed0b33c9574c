/*
 * Holds one mora of a symbol string: its character, whether it carries an accent, and a High flag.
 * Text is the character with an apostrophe appended when the mora is accented. Its five commands
 * make no edits themselves. Each one only raises a matching event with this mora as sender, so a
 * subscriber that owns the surrounding sequence must act on accent toggles and on phrase or word
 * moves.
 */
using System.Windows.Input;
using Reactive.Bindings;

namespace Cydevex.Voices.HitVoice.Symbol;
public sealed class HitVoiceSymbolMora : HitVoiceSymbolElementBase
{
    private string _char;
    private bool _hasAccent;
    private bool _high;

    public HitVoiceSymbolMora(string c, bool hasAccent)
    {
        _char = c;
        _hasAccent = hasAccent;
        // Each command is wired to its private handler here, and the command properties have no
        // setters, so they stay fixed for the object's lifetime.
        ToggleAccent = new ReactiveCommand().WithSubscribe(OnToggleAccent);
        AfterPhrase = new ReactiveCommand().WithSubscribe(OnAfterPhraseRequested);
        AfterWord = new ReactiveCommand().WithSubscribe(OnAfterWordRequested);
        PrevPhrase = new ReactiveCommand().WithSubscribe(OnPrevPhraseRequested);
        PrevWord = new ReactiveCommand().WithSubscribe(OnPrevWordRequested);
    }

    public string Char
    {
        get => _char;
        set
        {
            // Text is built from Char, so bound clients are also told that Text changed, but only
            // when SetProperty reports that the value really changed.
            if (SetProperty(ref _char, value)) OnPropertyChanged(nameof(Text));
        }
    }

    public bool HasAccent
    {
        get => _hasAccent;
        set
        {
            if (SetProperty(ref _hasAccent, value)) OnPropertyChanged(nameof(Text));
        }
    }

    public bool High
    {
        get => _high;
        set
        {
            if (SetProperty(ref _high, value)) OnPropertyChanged(nameof(Text));
        }
    }

    public ICommand ToggleAccent { get; }
    public ICommand AfterPhrase { get; }
    public ICommand AfterWord { get; }
    public ICommand PrevPhrase { get; }
    public ICommand PrevWord { get; }

    /// <summary>
    /// For example, Char "ka" with HasAccent true gives "ka'", and with HasAccent false gives "ka".
    /// </summary>
    public override string Text => Char + (HasAccent ? "'" : "");

    private void OnToggleAccent()
    {
        RequestAccentChanged();
    }

    /// <summary>
    /// Raised only through ToggleAccent. HasAccent is not flipped here, so a listener has to set
    /// it.
    /// </summary>
    public event EventHandler? AccentChangedRequested;

    private void RequestAccentChanged()
    {
        AccentChangedRequested?.Invoke(this, EventArgs.Empty);
    }

    public event EventHandler? AfterPhraseRequested;
    public event EventHandler? AfterWordRequested;
    public event EventHandler? PrevPhraseRequested;
    public event EventHandler? PrevWordRequested;

    private void OnAfterPhraseRequested()
    {
        AfterPhraseRequested?.Invoke(this, EventArgs.Empty);
    }

    private void OnAfterWordRequested()
    {
        AfterWordRequested?.Invoke(this, EventArgs.Empty);
    }

    private void OnPrevPhraseRequested()
    {
        PrevPhraseRequested?.Invoke(this, EventArgs.Empty);
    }

    private void OnPrevWordRequested()
    {
        PrevWordRequested?.Invoke(this, EventArgs.Empty);
    }
}
