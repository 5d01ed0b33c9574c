/*
 * A unit of text to read aloud that reports whether it is empty and streams its audio data
 * asynchronously, with cancellation.
 */
using System.Collections.Generic;
using System.Text.Unicode;
using System.Threading;
using Cydevex.Extensions;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Text;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.TokenHandlers;

namespace Cydevex.Voices.Playback
{   
    public interface IReadingUnit
    {
        bool IsEmpty();

        IAsyncEnumerable<IAudioData> GetAudioData(CancellationToken cancellationToken);
    }
}
