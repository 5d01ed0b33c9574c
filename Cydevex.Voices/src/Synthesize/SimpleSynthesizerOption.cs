using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text.Json;
using System.Threading.Channels;
using Microsoft.Extensions.Logging;
using NAudio.Wave;
using Reactive.Bindings;
using Cydevex.Extensions;
using Cydevex.Extensions.Languages;

namespace Cydevex.Voices.Synthesize;

/// <summary>
/// Record equality compares Engine ordinally, so names differing only in case count as different.
/// A null language or engine leaves the choice to the token handlers.
/// </summary>
public sealed record SimpleSynthesizerOption(LanguageTag? Language = null, string? Engine = null);
