using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text.Json;
using System.Threading.Channels;
using Microsoft.Extensions.Logging;
using NAudio.Wave;
using Reactive.Bindings;
using Cydevex.Extensions;
using Cydevex.Extensions.Languages;
using Cydevex.Voices.Engines;
using Cydevex.Voices.Models;

namespace Cydevex.Voices.Synthesize;

/// <summary>
/// Record equality compares Engine ordinally, so names differing only in case count as different.
/// </summary>
public sealed record SimpleSynthesizerOption(LanguageTag Language, string Engine);
