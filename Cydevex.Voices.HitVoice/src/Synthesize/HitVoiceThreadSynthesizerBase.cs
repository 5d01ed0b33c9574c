/*
 * Wraps one numbered engine thread of HitVoiceDll. Settings properties forward each get and set to
 * paired HVGet and HVSet calls for that thread. The async and pipe methods start synthesis, poll
 * or pull its output, and then stop it. Most engine result codes go through a per-instance
 * TErrorHandler, which decides whether a code throws, ends wave data or marks a failed option
 * read. Talk, TalkSym, WaveFile, WaveFileSym, WaveOut and WaveOutSym each claim the instance
 * through StartOperation, so starting a second one while another runs throws ThreadStateException.
 */
using System.IO.Pipelines;
using System.Text;
using Microsoft.Extensions.Logging;
using Cydevex.Extensions;
using Cydevex.Extensions.Logging;
using Cydevex.Voices.HitVoice.Interop;
using Cydevex.Voices.HitVoice.Setting;
using Cydevex.Voices.HitVoice.Symbol;
using ZLogger;

namespace Cydevex.Voices.HitVoice.Synthesize
{
    /// <summary>
    /// TErrorHandler needs a parameterless constructor because the base builds its own handler
    /// instance, so the handler type alone fixes how result codes are treated for every subclass.
    /// </summary>
    public abstract class HitVoiceThreadSynthesizerBase<TErrorHandler> : IHitVoiceThreadSynthesizer
        where TErrorHandler : IHitVoiceThreadSynthesizerErrorHandler, new()
    {
        /// <summary>
        /// The logger comes from the shared LogManager factory rather than being injected, and is
        /// used only for failed sign reads and for CheckSym exceptions.
        /// </summary>
        private readonly ILogger<HitVoiceThreadSynthesizerBase<TErrorHandler>> _logger =
            LogManager.LoggerFactory.CreateLogger<
                HitVoiceThreadSynthesizerBase<TErrorHandler>>();

        private readonly HitVoiceDll _dll;
        /// <summary>
        /// Engine thread slot passed to every dll call, so every call on this instance addresses
        /// this slot of the dll.
        /// </summary>
        private readonly int _threadNumber;
        /// <summary>
        /// Size hint in bytes for each PipeWriter.GetSpan call in WaveOut and WaveOutSym; the
        /// default 2097152 is 2 × 1024 × 1024, i.e. 2 MiB.
        /// </summary>
        private readonly int _bufferSize;
        /// <summary>
        /// Created once per instance through the new() constraint and shared by all properties and
        /// operations.
        /// </summary>
        private readonly TErrorHandler _errorHandler;
        /// <summary>
        /// Guards IsBusy so that the check-and-set in StartOperation and the reset after an
        /// operation cannot interleave across threads.
        /// </summary>
        private readonly object _lock = new();

        /// <summary>
        /// bufferSize is only a GetSpan hint, so the pipe may hand back a larger span than
        /// requested.
        /// </summary>
        protected HitVoiceThreadSynthesizerBase(HitVoiceDll dll, int threadNumber, int bufferSize = 2097152)
        {
            _dll = dll;
            _threadNumber = threadNumber;
            _bufferSize = bufferSize;
            _errorHandler = new TErrorHandler();
        }

        /// <summary>
        /// Most Ex properties below share this shape: the getter reads the value for _threadNumber
        /// through an out parameter and then hands the result code to the error handler, so a
        /// failing read can throw before the value is returned; the setter writes and checks the
        /// same way.
        /// </summary>
        public int KindEx
        {
            get
            {
                var result = _dll.HVGetKindEx(out var value, _threadNumber);
                _errorHandler.HandleError(result);
                return value;
            }
            // Setters are protected, so only subclasses can change engine settings through these
            // properties.
            protected set
            {
                var result = _dll.HVSetKindEx(value, _threadNumber);
                _errorHandler.HandleError(result);
            }
        }

        public int SpeedEx
        {
            get
            {
                var result = _dll.HVGetSpeedEx(out var value, _threadNumber);
                _errorHandler.HandleError(result);

                return value;
            }
            protected set
            {
                var result = _dll.HVSetSpeedEx(value, _threadNumber);
                _errorHandler.HandleError(result);
            }
        }

        public int PitchEx
        {
            get
            {
                var result = _dll.HVGetPitchEx(out var value, _threadNumber);
                _errorHandler.HandleError(result);

                return value;
            }
            protected set
            {
                var result = _dll.HVSetPitchEx(value, _threadNumber);
                _errorHandler.HandleError(result);
            }
        }

        public int VolumeEx
        {
            get
            {
                var result = _dll.HVGetVolumeEx(out var value, _threadNumber);
                _errorHandler.HandleError(result);

                return value;
            }
            protected set
            {
                var result = _dll.HVSetVolumeEx(value, _threadNumber);
                _errorHandler.HandleError(result);
            }
        }

        /// <summary>
        /// Enum-typed properties pass the enum straight through the interop call; no range check is
        /// made here.
        /// </summary>
        public HitVoiceFormat FormatEx
        {
            get
            {
                var result = _dll.HVGetFormatEx(out var value, _threadNumber);
                _errorHandler.HandleError(result);

                return value;
            }
            protected set
            {
                var result = _dll.HVSetFormatEx(value, _threadNumber);
                _errorHandler.HandleError(result);
            }
        }

        public HitVoiceEmotion EmotionEx
        {
            get
            {
                var result = _dll.HVGetEmotionEx(out var value, _threadNumber);
                _errorHandler.HandleError(result);

                return value;
            }
            protected set
            {
                var result = _dll.HVSetEmotionEx(value, _threadNumber);
                _errorHandler.HandleError(result);
            }
        }

        public HitVoiceEffect EffectEx
        {
            get
            {
                var result = _dll.HVGetEffectEx(out var value, _threadNumber);
                _errorHandler.HandleError(result);

                return value;
            }
            protected set
            {
                var result = _dll.HVSetEffectEx(value, _threadNumber);
                _errorHandler.HandleError(result);
            }
        }

        public int IntonationEx
        {
            get
            {
                var result = _dll.HVGetIntonationEx(out var value, _threadNumber);
                _errorHandler.HandleError(result);

                return value;
            }
            protected set
            {
                var result = _dll.HVSetIntonationEx(value, _threadNumber);
                _errorHandler.HandleError(result);
            }
        }

        public bool UnvoiceEx
        {
            get
            {
                var result = _dll.HVGetUnvoiceEx(out var value, _threadNumber);
                _errorHandler.HandleError(result);

                return value;
            }
            protected set
            {
                var result = _dll.HVSetUnvoiceEx(value, _threadNumber);
                _errorHandler.HandleError(result);
            }
        }

        public int EndPauseEx
        {
            get
            {
                var result = _dll.HVGetEndPauseEx(out var value, _threadNumber);
                _errorHandler.HandleError(result);

                return value;
            }
            protected set
            {
                var result = _dll.HVSetEndPauseEx(value, _threadNumber);
                _errorHandler.HandleError(result);
            }
        }

        public bool ReadTimeEx
        {
            get
            {
                var result = _dll.HVGetReadTimeEx(out var value, _threadNumber);
                _errorHandler.HandleError(result);

                return value;
            }
            protected set
            {
                var result = _dll.HVSetReadTimeEx(value, _threadNumber);
                _errorHandler.HandleError(result);
            }
        }

        public bool ReadDateEx
        {
            get
            {
                var result = _dll.HVGetReadDateEx(out var value, _threadNumber);
                _errorHandler.HandleError(result);

                return value;
            }
            protected set
            {
                var result = _dll.HVSetReadDateEx(value, _threadNumber);
                _errorHandler.HandleError(result);
            }
        }

        public bool ReadTelEx
        {
            get
            {
                var result = _dll.HVGetReadTelEx(out var value, _threadNumber);
                _errorHandler.HandleError(result);

                return value;
            }
            protected set
            {
                var result = _dll.HVSetReadTelEx(value, _threadNumber);
                _errorHandler.HandleError(result);
            }
        }

        public bool ReadMDateEx
        {
            get
            {
                var result = _dll.HVGetReadMDateEx(out var value, _threadNumber);
                _errorHandler.HandleError(result);

                return value;
            }
            protected set
            {
                var result = _dll.HVSetReadMDateEx(value, _threadNumber);
                _errorHandler.HandleError(result);
            }
        }

        public bool ReadDayEx
        {
            get
            {
                var result = _dll.HVGetReadDayEx(out var value, _threadNumber);
                _errorHandler.HandleError(result);

                return value;
            }
            protected set
            {
                var result = _dll.HVSetReadDayEx(value, _threadNumber);
                _errorHandler.HandleError(result);
            }
        }

        public HitVoiceReadAlpha ReadAlphaEx
        {
            get
            {
                var result = _dll.HVGetReadAlphaEx(out var value, _threadNumber);
                _errorHandler.HandleError(result);

                return value;
            }
            protected set
            {
                var result = _dll.HVSetReadAlphaEx(value, _threadNumber);
                _errorHandler.HandleError(result);
            }
        }

        public HitVoiceReadNum ReadNumEx
        {
            get
            {
                var result = _dll.HVGetReadNumEx(out var value, _threadNumber);
                _errorHandler.HandleError(result);

                return value;
            }
            protected set
            {
                var result = _dll.HVSetReadNumEx(value, _threadNumber);
                _errorHandler.HandleError(result);
            }
        }

        public string ReadSignEx
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                // Builds the enabled-sign string by querying the engine for each entry of
                // HitVoiceSigns.SignAll in turn, so the result follows SignAll order.
                foreach (var sign in HitVoiceSigns.SignAll)
                {
                    // The engine call takes the code from CharCodeHelper.GetSJisCharCode rather
                    // than the sign itself.
                    var code = CharCodeHelper.GetSJisCharCode(sign);

                    var result = _dll.HVGetReadSignEx(code, out var value, _threadNumber);

                    // A failed read is logged with the sign, its code and the result, and that
                    // sign is left out, so the getter returns a partial string instead of
                    // throwing.
                    if (_errorHandler.IsGetOptionError(result))
                    {
                        _logger.OnError()
                            ?.ZLogErrorWithPayload(new { sign, code, result }, "記号読み設定が取得できませんでした。");
                        continue;
                    }

                    // Only a value of exactly 1 counts as enabled; e.g. if two signs report 1 and
                    // the rest report 0, the result holds just those two, in SignAll order.
                    if (value == 1)
                    {
                        sb.Append(sign);
                    }
                }

                return sb.ToString();
            }
            protected set
            {
                if (value is null) throw new ArgumentNullException(nameof(value));

                // Every sign in SignAll is written, 1 when value contains it and 0 otherwise, so
                // the setter replaces the whole set; characters in value that are not in SignAll
                // have no effect.
                foreach (var sign in HitVoiceSigns.SignAll)
                {
                    var code = CharCodeHelper.GetSJisCharCode(sign);

                    if (value.Contains(sign))
                    {
                        _dll.HVSetReadSignEx(code, 1, _threadNumber);
                    }
                    else
                    {
                        _dll.HVSetReadSignEx(code, 0, _threadNumber);
                    }
                }
            }
        }

        public HitVoiceDelimiters DelimiterEx
        {
            get
            {
                // Starts from None and ORs in the flag for each of the eight slots the engine
                // reports as non-zero; e.g. non-zero at indices 0 and 2 yields the flags for 0 and
                // 2 combined.
                var delimiters = HitVoiceDelimiters.None;

                for (var i = 0; i < 8; i++)
                {
                    var result = _dll.HVGetDelimiterEx(i, out var value, _threadNumber);
                    _errorHandler.HandleError(result);

                    // HitVoiceDelimitersHelper maps slot index to flag, and the setter uses the
                    // same mapping, which keeps reads and writes aligned slot by slot.
                    var item = HitVoiceDelimitersHelper.IndexToHitVoiceDelimiters(i);

                    if (value != 0)
                    {
                        delimiters |= item;
                    }
                }

                return delimiters;
            }
            protected set
            {
                // Each of the eight slots is written as 1 when value has its flag and 0 otherwise,
                // so a flag absent from value turns its slot off.
                for (var i = 0; i < 8; i++)
                {
                    var item = HitVoiceDelimitersHelper.IndexToHitVoiceDelimiters(i);

                    var v = value.HasFlag(item) ? 1 : 0;

                    var result = _dll.HVSetDelimiterEx(i, v, _threadNumber);
                    _errorHandler.HandleError(result);
                }
            }
        }

        public bool FilterEx
        {
            get
            {
                _dll.HVGetFilterEx(out var value, _threadNumber);

                return value;
            }
            protected set => _dll.HVSetFilterEx(value, _threadNumber);
        }

        public bool NasalEx
        {
            get
            {
                var result = _dll.HVGetNasalEx(out var value, _threadNumber);
                _errorHandler.HandleError(result);

                return value;
            }
            protected set
            {
                var result = _dll.HVSetNasalEx(value, _threadNumber);
                _errorHandler.HandleError(result);
            }
        }

        public int CommandEx
        {
            get
            {
                var result = _dll.HVGetCommandEx(out var value, _threadNumber);
                _errorHandler.HandleError(result);

                return value;
            }
            protected set
            {
                var result = _dll.HVSetCommandEx(value, _threadNumber);
                _errorHandler.HandleError(result);
            }
        }

        public int FuriganaEx
        {
            get
            {
                var result = _dll.HVGetFuriganaEx(out var value, _threadNumber);
                _errorHandler.HandleError(result);

                return value;
            }
            protected set
            {
                var result = _dll.HVSetFuriganaEx(value, _threadNumber);
                _errorHandler.HandleError(result);
            }
        }

        public int Furigana2Ex
        {
            get
            {
                var result = _dll.HVGetFurigana2Ex(out var value, _threadNumber);
                _errorHandler.HandleError(result);

                return value;
            }
            protected set
            {
                var result = _dll.HVSetFurigana2Ex(value, _threadNumber);
                _errorHandler.HandleError(result);
            }
        }

        /// <summary>
        /// Changed only by StartOperation and the action it registers; reads here are not locked,
        /// so callers see a snapshot.
        /// </summary>
        public bool IsBusy { get; private set; }

        /// <summary>
        /// The whole operation runs inside Task.Run, so a busy instance faults the returned task
        /// rather than throwing to the caller, and a token already cancelled before the task starts
        /// cancels it without touching the engine.
        /// </summary>
        public Task Talk(string text, CancellationToken token)
        {
            return Task.Run(() =>
                    {
                        using var _ = StartOperation();

                        try
                        {
                            // HVTalk only starts synthesis; completion is detected by polling
                            // HVStatus below.
                            var result = _dll.HVTalk(_threadNumber, text, HitVoiceTalkKind.TextAnalyze);
                            _errorHandler.HandleError(result);

                            HitVoiceResult errorCode;

                            // Polls HVStatus with no delay between calls until endStatus is
                            // non-zero; errorCode holds the engine's error for the finished job
                            // and is checked only after the loop.
                            while (true)
                            {
                                // Cancellation returns normally, so the task ends as successful
                                // rather than cancelled; the finally block still aborts the
                                // engine.
                                if (token.IsCancellationRequested) return;

                                var synthResult = _dll.HVStatus(_threadNumber, out var endStatus, out errorCode);
                                _errorHandler.HandleError(synthResult);

                                if (endStatus != 0) break;
                            }

                            _errorHandler.HandleError(errorCode);
                        }
                        finally
                        {
                            // HVAbort runs on every exit, including success and cancellation, and
                            // it runs before the using declaration clears the busy flag.
                            _dll.HVAbort(_threadNumber);
                        }
                    }, token
                );
        }

        /// <summary>
        /// Same flow as Talk, but the symbol text goes through HVTalkSym.
        /// </summary>
        public Task TalkSym(string sym, CancellationToken token)
        {
            return Task.Run(() =>
                    {
                        using var _ = StartOperation();

                        try
                        {
                            // sym is the captured parameter, so the EnsureEol result replaces it
                            // inside the lambda before the engine sees it.
                            sym = HitVoiceSymbolHelper.EnsureEol(sym);

                            var result = _dll.HVTalkSym(_threadNumber, sym, HitVoiceTalkKind.TextAnalyze);
                            _errorHandler.HandleError(result);

                            HitVoiceResult errorCode;

                            while (true)
                            {
                                if (token.IsCancellationRequested) return;
                                var synthResult = _dll.HVStatus(_threadNumber, out var endStatus, out errorCode);
                                _errorHandler.HandleError(synthResult);
                                if (endStatus != 0) break;
                            }

                            _errorHandler.HandleError(errorCode);
                        }
                        finally
                        {
                            // Here the abort result also goes to the error handler, so a failing
                            // abort can throw from the finally block and replace any exception
                            // raised earlier.
                            var result = _dll.HVAbort(_threadNumber);
                            _errorHandler.HandleError(result);
                        }
                    }, token
                );
        }

        /// <summary>
        /// Renders text to waveFile instead of speaking it; the polling, cancellation and abort
        /// steps match Talk.
        /// </summary>
        public Task WaveFile(string text, string waveFile, CancellationToken token)
        {
            return Task.Run(() =>
                    {
                        using var _ = StartOperation();

                        try
                        {
                            var result = _dll.HVWaveFile(_threadNumber, text, waveFile, HitVoiceTalkKind.TextAnalyze);
                            _errorHandler.HandleError(result);

                            HitVoiceResult errorCode;

                            while (true)
                            {
                                if (token.IsCancellationRequested) return;
                                var synthResult = _dll.HVStatus(_threadNumber, out var endStatus, out errorCode);
                                _errorHandler.HandleError(synthResult);
                                if (endStatus != 0) break;
                            }

                            _errorHandler.HandleError(errorCode);
                        }
                        finally
                        {
                            _dll.HVAbort(_threadNumber);
                        }
                    }, token
                );
        }

        /// <summary>
        /// Symbol variant of WaveFile, with the same EnsureEol step as TalkSym.
        /// </summary>
        public Task WaveFileSym(string sym, string waveFile, CancellationToken token)
        {
            return Task.Run(() =>
                    {
                        using var _ = StartOperation();

                        try
                        {
                            sym = HitVoiceSymbolHelper.EnsureEol(sym);
                            
                            var result = _dll.HVWaveFileSym(_threadNumber, sym, waveFile, HitVoiceTalkKind.TextAnalyze);
                            _errorHandler.HandleError(result);

                            HitVoiceResult errorCode;

                            while (true)
                            {
                                if (token.IsCancellationRequested) return;
                                var synthResult = _dll.HVStatus(_threadNumber, out var endStatus, out errorCode);
                                _errorHandler.HandleError(synthResult);
                                if (endStatus != 0) break;
                            }

                            _errorHandler.HandleError(errorCode);
                        }
                        finally
                        {
                            _dll.HVAbort(_threadNumber);
                        }
                    }, token
                );
        }

        /// <summary>
        /// Pause, Continue and Next do not call StartOperation, so they can be issued while another
        /// operation holds the instance; each forwards to the engine for this thread and checks the
        /// result.
        /// </summary>
        public void Pause()
        {
            var result = _dll.HVPause(_threadNumber);
            _errorHandler.HandleError(result);
        }

        public void Continue()
        {
            var result = _dll.HVContinue(_threadNumber);
            _errorHandler.HandleError(result);
        }

        public void Next()
        {
            var result = _dll.HVNext(_threadNumber);
            _errorHandler.HandleError(result);
        }

        /// <summary>
        /// Streams output for one text segment into writer synchronously on the caller's thread;
        /// engine errors from the preset or wave calls complete writer with the exception instead
        /// of throwing.
        /// </summary>
        public void WaveOut(string textSegment, PipeWriter writer, CancellationToken cancellationToken)
        {
            using var _ = StartOperation();

            // HVTextPreset loads the segment; its result is checked inside a try so that a failure
            // reaches the pipe reader and no audio is pulled.
            var result0 = _dll.HVTextPreset(_threadNumber, textSegment);
            try
            {
                _errorHandler.HandleError(result0);
            }
            catch (Exception ex)
            {
                writer.Complete(ex);
                return;
            }

            while (true)
            {
                // Unlike WaveOutSym, cancellation here throws OperationCanceledException out of
                // the method without completing writer.
                cancellationToken.ThrowIfCancellationRequested();

                // GetSpan returns at least _bufferSize bytes and may return more; span.Length, not
                // _bufferSize, is the size the engine is told it may fill.
                var span = writer.GetSpan(_bufferSize);

                // The engine writes directly into pipe memory through the span's first-element
                // reference and reports how many bytes it wrote and whether this was the last
                // chunk.
                var result1 = _dll.HVWaveOut(_threadNumber, out span.GetPinnableReference(),
                    span.Length, out var writeSize, out var endStatus);
                try
                {
                    _errorHandler.HandleError(result1);
                }
                catch (Exception ex)
                {
                    // The engine error is forwarded to the reader through the pipe, as in
                    // WaveOutSym.
                    writer.Complete(ex);
                    return;
                }

                // A wave-end result completes the pipe before Advance, so any bytes reported by
                // this call are not committed.
                if (_errorHandler.IsWaveEnd(result1))
                {
                    writer.Complete();
                    break;
                }

                // Commits writeSize bytes so the reader can see them; the next iteration then asks
                // for a fresh span.
                writer.Advance(writeSize);

                // endStatus 1 is checked after Advance, so the final chunk is kept; e.g. a last
                // call writing 4000 bytes with endStatus 1 commits those 4000 bytes and then
                // completes the pipe.
                if (endStatus == 1)
                {
                    writer.Complete();
                    break;
                }
            }
        }

        /// <summary>
        /// Symbol variant of WaveOut; the whole loop body, including the cancellation check, sits
        /// in one try, so cancellation and any other exception complete writer with that exception
        /// and the method returns normally.
        /// </summary>
        public void WaveOutSym(string symSegment, PipeWriter writer, CancellationToken cancellationToken)
        {
            using var _ = StartOperation();

            // Symbol input is normalized with EnsureEol before HVSymPreset, as in TalkSym.
            var sym = HitVoiceSymbolHelper.EnsureEol(symSegment);
            
            var result0 = _dll.HVSymPreset(_threadNumber, sym);
            try
            {
                _errorHandler.HandleError(result0);
            }
            catch (Exception ex)
            {
                writer.Complete(ex);
                return;
            }

            while (true)
            {
                try
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    var span = writer.GetSpan(_bufferSize);

                    var result1 = _dll.HVWaveOut(_threadNumber, out span.GetPinnableReference(),
                        span.Length, out var writeSize, out var endStatus);

                    _errorHandler.HandleError(result1);

                    if (_errorHandler.IsWaveEnd(result1))
                    {
                        writer.Complete();
                        break;
                    }

                    writer.Advance(writeSize);

                    if (endStatus == 1)
                    {
                        writer.Complete();
                        break;
                    }
                }
                catch (Exception ex)
                {
                    writer.Complete(ex);
                    return;
                }
            }
        }

        /// <summary>
        /// Not guarded by StartOperation, so it can run while another operation holds the instance.
        /// </summary>
        public string MakeSym(string sym)
        {
            // The builder's capacity of 1024 is passed as the buffer length the engine may fill,
            // so the result is whatever the engine writes within that size.
            StringBuilder sb = new StringBuilder(1024);

            var result = _dll.HVMakeSym(_threadNumber, sym, sb, sb.Capacity);
            _errorHandler.HandleError(result);

            return sb.ToString();
        }

        public bool CheckSym(string sym)
        {
            try
            {
                // Returns true only when the check's result member is zero; any exception, such as
                // one from the dll call, is logged at debug level and reported as false instead of
                // propagating.
                var result = _dll.HVCheckSym(_threadNumber, sym);
                return result.result == 0;
            }
            catch (Exception e)
            {
                _logger.OnDebug()?.LogDebug(e, "");
                return false;
            }
        }

        /// <summary>
        /// Subclasses supply how a HitVoiceSetting is applied; in the code shown here, the
        /// protected Ex setters are the only path that writes engine settings.
        /// </summary>
        public abstract void ApplySetting(HitVoiceSetting setting);

        /// <summary>
        /// Claims the instance for one operation: under the lock it throws ThreadStateException if
        /// another operation is running, otherwise it sets IsBusy and returns a DelegateDisposable
        /// wrapping an action that clears the flag, again under the lock; that action is what lets
        /// the next operation start.
        /// </summary>
        private IDisposable StartOperation()
        {
            lock (_lock)
            {
                if (IsBusy) throw new ThreadStateException();
                IsBusy = true;

                return new DelegateDisposable(() =>
                    {
                        lock (_lock)
                        {
                            IsBusy = false;
                        }
                    }
                );
            }
        }
    }
}
