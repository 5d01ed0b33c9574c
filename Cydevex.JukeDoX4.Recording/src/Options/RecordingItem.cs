/*
 * One piece of recording text plus a state-clearing flag.
 */
using Microsoft.Extensions.Primitives;

namespace Cydevex.JukeDoX4.Recording.Options;

public sealed record RecordingItem(
    StringSegment Text,
    bool ClearState);
