/*
 * An immutable playback command: a PlaybackMessageKind plus, for Goto only, either a target
 * reading unit or an index. The private constructors leave unused slots null, so at most one of
 * Payload and Index is set. Kinds without arguments are cached static instances, while each GoTo
 * call builds a new message. As a record struct, two messages are equal when kind, payload and
 * index all match.
 */
namespace Cydevex.JukeDoX4.Playback.LowLevel;

public readonly record struct PlaybackMessage
{
    private readonly PlaybackMessageKind kind;
    private readonly Voices.Playback.IReadingUnit? payload;
    private readonly int? index;

    private PlaybackMessage(PlaybackMessageKind kind)
    {
        payload = null;
        index = null;
        this.kind = kind;
    }

    private PlaybackMessage(PlaybackMessageKind kind, Voices.Playback.IReadingUnit payload)
    {
        index = null;
        this.kind = kind;
        this.payload = payload;
    }
    
    private PlaybackMessage(PlaybackMessageKind kind, int? index)
    {
        payload = null;
        this.kind = kind;
        this.index = index;
    }
    
    public PlaybackMessageKind Kind => kind;
    
    public Voices.Playback.IReadingUnit? Payload => payload;
    
    public int? Index => index;
    
    /// <summary>
    /// None has kind value 0, so it equals default(PlaybackMessage) under record-struct equality.
    /// </summary>
    public static PlaybackMessage None { get; } = new(PlaybackMessageKind.None);
    public static PlaybackMessage Next { get; } = new(PlaybackMessageKind.Next);
    public static PlaybackMessage Previous { get; } = new(PlaybackMessageKind.Previous);
    public static PlaybackMessage NextChapter { get; } = new(PlaybackMessageKind.NextChapter);
    public static PlaybackMessage PreviousChapter { get; } = new(PlaybackMessageKind.PreviousChapter);
    public static PlaybackMessage NextDocument { get; } = new(PlaybackMessageKind.NextDocument);
    public static PlaybackMessage PreviousDocument { get; } = new(PlaybackMessageKind.PreviousDocument);
    public static PlaybackMessage Left { get; } = new(PlaybackMessageKind.Left);
    public static PlaybackMessage Down { get; } = new(PlaybackMessageKind.Down);
    public static PlaybackMessage Up { get; } = new(PlaybackMessageKind.Up);
    public static PlaybackMessage Right { get; } = new(PlaybackMessageKind.Right);
    public static PlaybackMessage Stop { get; } = new(PlaybackMessageKind.Stop);
    
    public static PlaybackMessage GoTo(Voices.Playback.IReadingUnit reading) => new(PlaybackMessageKind.Goto, reading);
    /// <summary>
    /// Both GoTo overloads use the Goto kind, so a receiver tells them apart by checking whether
    /// Payload or Index is non-null.
    /// </summary>
    public static PlaybackMessage GoTo(int index) => new(PlaybackMessageKind.Goto, index);
}
