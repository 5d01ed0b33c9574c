/*
 * Wraps a native speech-synthesis library loaded through HitVoiceDll and exposes its process-wide
 * synthesis settings as properties, leaving text synthesis and the application of a
 * HitVoiceSetting to derived classes. Construction asks the library for a work buffer size,
 * allocates that buffer in unmanaged memory, initializes the library with it, and then builds one
 * thread synthesizer per requested thread. Most property getters and setters call straight into
 * the library and pass the returned code to the TErrorHandler instance. Symbol conversion and
 * checking borrow whichever thread context is not busy, polling until one frees up. Static pipe
 * helpers stretch or tail-trim 22050 Hz audio and then complete the writer, and Dispose terminates
 * the library before releasing the buffer.
 */
using System.Buffers;
using System.Collections.Concurrent;
using System.IO.Pipelines;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Reactive.Linq;
using System.Text;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using NAudio.Wave;
using Cydevex.Extensions.Audio.Wave;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Text;
using Cydevex.Voices.HitVoice.Interop;
using Cydevex.Voices.HitVoice.Setting;
using ZLogger;

namespace Cydevex.Voices.HitVoice.Synthesize
{
    /// <summary>
    /// TErrorHandler needs a parameterless constructor because the base constructor creates its own
    /// instance rather than receiving one.
    /// </summary>
    public abstract class HitVoiceGlobalSynthesizerBase<TErrorHandler> : IHitVoiceGlobalSynthesizer
        where TErrorHandler : IHitVoiceGlobalSynthesizerErrorHandler, new()
    {
        /// <summary>
        /// Kept as given to the constructor; the library itself receives it only through
        /// HVWorkBufSize.
        /// </summary>
        protected readonly string DataFolderPath;
        protected readonly HitVoiceDll Dll;
        /// <summary>
        /// Unmanaged work memory sized by HVWorkBufSize and handed to HVInitLib; it belongs to this
        /// instance and is freed only in Dispose.
        /// </summary>
        protected readonly IntPtr Buffer;
        protected readonly TErrorHandler ErrorHandler;
        /// <summary>
        /// Created by the field initializer, so it exists before the constructor body runs.
        /// </summary>
        protected readonly ILogger<HitVoiceGlobalSynthesizerBase<TErrorHandler>> Logger = LogManager.LoggerFactory.CreateLogger<HitVoiceGlobalSynthesizerBase<TErrorHandler>>();


        /// <summary>
        /// Defaults to a single thread context and a maximum string length of 512.
        /// </summary>
        protected HitVoiceGlobalSynthesizerBase(string dllPath, string dataFolderPath)
            : this(dllPath, dataFolderPath, 1, 512)
        {
        }

        protected HitVoiceGlobalSynthesizerBase(string dllPath, string dataFolderPath, int threadCount,
            int maxStrLength)
        {
            // Created first because every following library call reports its result code through
            // it.
            ErrorHandler = new TErrorHandler();
            DataFolderPath = dataFolderPath;

            Dll = new HitVoiceDll(dllPath);

            {
                // The buffer size depends on the data folder, the thread count and the maximum
                // string length, so these must match what the library is later used with.
                var result = Dll.HVWorkBufSize(dataFolderPath, threadCount, maxStrLength, out var bufSize);
                ErrorHandler.HandleError(result, null);

                // Allocated with the size the library reported; it is passed to HVInitLib next and
                // must stay allocated until HVTermLib has run.
                Buffer = Marshal.AllocCoTaskMem(bufSize);
            }
            {
                // Initialization needs the buffer from the previous block, so the two blocks
                // cannot be reordered.
                var result = Dll.HVInitLib(Buffer);
                ErrorHandler.HandleError(result, null);

                // Thread numbers run from 0 to threadCount - 1, and contexts are created only
                // after HVInitLib, so the library is already set up when CreateThreadSynthesizer
                // is called.
                ThreadContexts = Enumerable.Range(0, threadCount).Select(x => 
                    CreateThreadSynthesizer(Dll, x)).ToList();
            }

            Logger.OnDebug()?.ZLogDebugWithPayload(new {dllPath, dataFolderPath, threadCount, maxStrLength}, "HitVoice音声の初期化が完了しました。");
        }

        /// <summary>
        /// Called from the base constructor, so overrides run before the derived class's
        /// constructor body and must not rely on fields that body sets.
        /// </summary>
        protected abstract IHitVoiceThreadSynthesizer CreateThreadSynthesizer(HitVoiceDll dll, int threadNumber);

        public abstract void ApplySetting(HitVoiceSetting setting);
        public abstract Task Synthesis(StringSegment stringSegment, HitVoiceSetting setting, IBufferWriter<byte> writer,
            CancellationToken cancellationToken);
        public abstract Task SynthesisSymbol(StringSegment symbol, bool trimPause, HitVoiceSetting setting, IBufferWriter<byte> writer,
            CancellationToken cancellationToken);

        #region Global合成条件

        /// <summary>
        /// Like the other properties in this region, the getter queries the library on every read
        /// and caches nothing. The setter is protected, so only derived classes can change the
        /// value.
        /// </summary>
        public int Kind
        {
            get
            {
                var result = Dll.HVGetKind(out var kind);
                ErrorHandler.HandleError(result, null);

                return kind;
            }
            protected set
            {
                // Only 0 and 1 are accepted; anything else throws before the library is called.
                if (value != 0 && value != 1)
                    throw new ArgumentException("V4音声の種類が補正されていません。", nameof(value));

                var result = Dll.HVSetKind(value);
                ErrorHandler.HandleError(result, null);
            }
        }

        public int Speed
        {
            get
            {
                var result = Dll.HVGetSpeed(out var speed);
                ErrorHandler.HandleError(result, null);

                return speed;
            }
            protected set
            {
                var result = Dll.HVSetSpeed(value);
                ErrorHandler.HandleError(result, null);
            }
        }

        public int Pitch
        {
            get
            {
                var result = Dll.HVGetPitch(out var pitch);
                ErrorHandler.HandleError(result, null);

                return pitch;
            }
            protected set
            {
                var result = Dll.HVSetPitch(value);
                ErrorHandler.HandleError(result, null);
            }
        }

        public int Volume
        {
            get
            {
                var result = Dll.HVGetVolume(out var volume);
                ErrorHandler.HandleError(result, null);

                return volume;
            }
            protected set
            {
                var result = Dll.HVSetVolume(value);
                ErrorHandler.HandleError(result, null);
            }
        }

        public HitVoiceFormat Format
        {
            get
            {
                var result = Dll.HVGetFormat(out var format);
                ErrorHandler.HandleError(result, null);

                return format;
            }
            protected set
            {
                var result = Dll.HVSetFormat(value);
                ErrorHandler.HandleError(result, null);
            }
        }

        public HitVoiceEmotion Emotion
        {
            get
            {
                var result = Dll.HVGetEmotion(out var emotion);
                ErrorHandler.HandleError(result, null);

                return emotion;
            }
            protected set
            {
                var result = Dll.HVSetEmotion(value);
                ErrorHandler.HandleError(result, null);
            }
        }

        public HitVoiceEffect Effect
        {
            get
            {
                var result = Dll.HVGetEffect(out var effect);
                ErrorHandler.HandleError(result, null);

                return effect;
            }
            protected set
            {
                var result = Dll.HVSetEffect(value);
                ErrorHandler.HandleError(result, null);
            }
        }

        public int Intonation
        {
            get
            {
                var result = Dll.HVGetIntonation(out var intonation);
                ErrorHandler.HandleError(result, null);

                return intonation;
            }
            protected set
            {
                var result = Dll.HVSetIntonation(value);
                ErrorHandler.HandleError(result, null);
            }
        }

        public bool Unvoice
        {
            get
            {
                var result = Dll.HVGetUnvoice(out var enable);
                ErrorHandler.HandleError(result, null);

                return enable;
            }
            protected set
            {
                var result = Dll.HVSetUnvoice(value);
                ErrorHandler.HandleError(result, null);
            }
        }

        public int EndPause
        {
            get
            {
                var result = Dll.HVGetEndPause(out var endPause);
                ErrorHandler.HandleError(result, null);

                return endPause;
            }
            protected set
            {
                var result = Dll.HVSetEndPause(value);
                ErrorHandler.HandleError(result, null);
            }
        }

        public bool ReadTime
        {
            get
            {
                var result = Dll.HVGetReadTime(out var readTime);
                ErrorHandler.HandleError(result, null);

                return readTime;
            }
            protected set
            {
                var result = Dll.HVSetReadTime(value);
                ErrorHandler.HandleError(result, null);
            }
        }

        public bool ReadDate
        {
            get
            {
                var result = Dll.HVGetReadDate(out var readDate);
                ErrorHandler.HandleError(result, null);

                return readDate;
            }
            protected set
            {
                var result = Dll.HVSetReadDate(value);
                ErrorHandler.HandleError(result, null);
            }
        }

        public bool ReadTel
        {
            get
            {
                var result = Dll.HVGetReadTel(out var readTel);
                ErrorHandler.HandleError(result, null);

                return readTel;
            }
            protected set
            {
                var result = Dll.HVSetReadTel(value);
                ErrorHandler.HandleError(result, null);
            }
        }


        public bool ReadMDate
        {
            get
            {
                var result = Dll.HVGetReadMDate(out var readMDate);
                ErrorHandler.HandleError(result, null);

                return readMDate;
            }
            protected set
            {
                var result = Dll.HVSetReadMDate(value);
                ErrorHandler.HandleError(result, null);
            }
        }

        public bool ReadDay
        {
            get
            {
                var result = Dll.HVGetReadDay(out var readDay);
                ErrorHandler.HandleError(result, null);

                return readDay;
            }
            protected set
            {
                var result = Dll.HVSetReadDay(value);
                ErrorHandler.HandleError(result, null);
            }
        }

        public HitVoiceReadAlpha ReadAlpha
        {
            get
            {
                var result = Dll.HVGetReadAlpha(out var readAlpha);
                ErrorHandler.HandleError(result, null);

                return readAlpha;
            }
            protected set
            {
                var result = Dll.HVSetReadAlpha(value);
                ErrorHandler.HandleError(result, null);
            }
        }

        public HitVoiceReadNum ReadNum
        {
            get
            {
                var result = Dll.HVGetReadNum(out var readNum);
                ErrorHandler.HandleError(result, null);

                return readNum;
            }
            protected set
            {
                var result = Dll.HVSetReadNum(value);
                ErrorHandler.HandleError(result, null);
            }
        }


        /// <summary>
        /// The value is a string holding each sign character from HitVoiceSigns.SignAll that the
        /// library is set to read aloud.
        /// </summary>
        public string ReadSign
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var c in HitVoiceSigns.SignAll)
                {
                    // The library identifies a sign by the code from
                    // CharCodeHelper.GetSJisCharCode rather than by the .NET char.
                    var charCode = CharCodeHelper.GetSJisCharCode(c);
                    var result = Dll.HVGetReadSign(charCode, out var readSign);

                    // A failed lookup is logged and that sign is left out, so one bad sign does
                    // not stop the rest from being read.
                    if (ErrorHandler.IsGetOptionError(result))
                        Logger.OnError()?.ZLogErrorWithPayload(new {c, charCode, result}, "記号読み設定が取得できませんでした。");
                    else if (readSign == 1)
                        sb.Append(c);
                }


                return sb.ToString();
            }
            protected set
            {
                // The loop below calls value.Contains for every sign, so null is rejected up
                // front.
                if (value == null)
                    throw new ArgumentNullException(nameof(value));

                // Every sign in SignAll is written, so a sign missing from value is switched off.
                // Characters in value that are not in SignAll are ignored.
                foreach (var c in HitVoiceSigns.SignAll)
                {
                    var charCode = CharCodeHelper.GetSJisCharCode(c);
                    if (value.Contains(c))
                        Dll.HVSetReadSign(charCode, 1);
                    else
                        Dll.HVSetReadSign(charCode, 0);
                }
            }
        }

        /// <summary>
        /// Flags are built from the library's eight delimiter slots, 0 to 7, each mapped to one
        /// HitVoiceDelimiters flag by the helper. A slot counts as set when the library returns any
        /// nonzero value.
        /// </summary>
        public HitVoiceDelimiters Delimiter
        {
            get
            {
                var flag = (HitVoiceDelimiters) 0;

                for (var i = 0; i < 8; i++)
                {
                    var result = Dll.HVGetDelimiter(i, out var b);
                    ErrorHandler.HandleError(result, null);

                    var h = HitVoiceDelimitersHelper.IndexToHitVoiceDelimiters(i);

                    if (b != 0)
                        flag |= h;
                }

                return flag;
            }
            protected set
            {
                // All eight slots are written, so a flag absent from value clears that slot. For
                // example, a value holding only the flag for slot 2 writes 1 to slot 2 and 0 to
                // the other seven.
                for (var i = 0; i < 8; i++)
                {
                    var h = HitVoiceDelimitersHelper.IndexToHitVoiceDelimiters(i);

                    var includeFlag = value.HasFlag(h);

                    var result = Dll.HVSetDelimiter(i, includeFlag ? 1 : 0);
                    ErrorHandler.HandleError(result, null);
                }
            }
        }

        public bool Filter
        {
            get
            {
                Dll.HVGetFilter(out var enable);
                return enable;
            }
            protected set => Dll.HVSetFilter(value);
        }

        public bool Nasal
        {
            get
            {
                var result = Dll.HVGetNasal(out var nasal);
                ErrorHandler.HandleError(result, null);

                return nasal;
            }
            protected set
            {
                var result = Dll.HVSetNasal(value);
                ErrorHandler.HandleError(result, null);
            }
        }

        public int Command
        {
            get
            {
                var result = Dll.HVGetCommand(out var command);
                ErrorHandler.HandleError(result, null);

                return command;
            }
            protected set
            {
                var result = Dll.HVSetCommand(value);
                ErrorHandler.HandleError(result, null);
            }
        }

        public int Furigana
        {
            get
            {
                var result = Dll.HVGetFurigana(out var furigana);
                ErrorHandler.HandleError(result, null);

                return furigana;
            }
            protected set
            {
                var result = Dll.HVSetFurigana(value);
                ErrorHandler.HandleError(result, null);
            }
        }

        public int Furigana2
        {
            get
            {
                var result = Dll.HVGetFurigana2(out var furigana2);
                ErrorHandler.HandleError(result, null);

                return furigana2;
            }
            protected set
            {
                var result = Dll.HVSetFurigana2(value);
                ErrorHandler.HandleError(result, null);
            }
        }

        /// <summary>
        /// Reads all ten slots, 0 to 9, and converts each value from milliseconds to a TimeSpan.
        /// </summary>
        public TimeSpan[] EndPauseParam
        {
            get
            {
                var resultArray = new TimeSpan[10];

                for (var i = 0; i <= 9; i++)
                {
                    var result = Dll.HVGetEndPauseParam(i, out var pause);
                    ErrorHandler.HandleError(result, null);

                    resultArray[i] = TimeSpan.FromMilliseconds(pause);
                }

                return resultArray;
            }
            protected set
            {
                // At most ten entries are written. With a shorter array, the higher slots keep
                // their current library values.
                var maxCount = Math.Min(value.Length, 10);

                for (var i = 0; i < maxCount; i++)
                {
                    // Convert.ToInt32 rounds to the nearest millisecond and throws
                    // OverflowException when the total does not fit in an int.
                    var pause = Convert.ToInt32(value[i].TotalMilliseconds);

                    // The value is clamped to 0 to 20000 ms. For example, 25 s becomes 20000 and
                    // -5 ms becomes 0.
                    pause = Math.Max(pause, 0);
                    pause = Math.Min(pause, 20000);

                    var result = Dll.HVSetEndPauseParam(i, pause);
                    ErrorHandler.HandleError(result, null);
                }
            }
        }

        /// <summary>
        /// Same ten-slot layout, conversion and clamping as EndPauseParam, but for the library's
        /// command pause table.
        /// </summary>
        public TimeSpan[] CmdPauseParam
        {
            get
            {
                var resultArray = new TimeSpan[10];

                for (var i = 0; i <= 9; i++)
                {
                    var result = Dll.HVGetCmdPauseParam(i, out var pause);
                    ErrorHandler.HandleError(result, null);

                    resultArray[i] = TimeSpan.FromMilliseconds(pause);
                }

                return resultArray;
            }
            protected set
            {
                var maxCount = Math.Min(value.Length, 10);

                for (var i = 0; i < maxCount; i++)
                {
                    var pause = Convert.ToInt32(value[i].TotalMilliseconds);

                    pause = Math.Max(pause, 0);
                    pause = Math.Min(pause, 20000);

                    var result = Dll.HVSetCmdPauseParam(i, pause);
                    ErrorHandler.HandleError(result, null);
                }
            }
        }

        /// <summary>
        /// Holds two entries, each pairing a duration in milliseconds with a level.
        /// </summary>
        public (TimeSpan, int)[] EffectParam
        {
            get
            {
                var resultArray = new (TimeSpan, int)[2];


                // The library numbers the two entries 1 and 2, while the array stores them at 0
                // and 1.
                for (var i = 1; i <= 2; i++)
                {
                    var result = Dll.HVGetEffectParam(i, out var parameter,
                        out var level);
                    ErrorHandler.HandleError(result, null);


                    resultArray[i - 1] = (TimeSpan.FromMilliseconds(parameter), level);
                }

                return resultArray;
            }

            protected set
            {
                // The array must have at least two elements; array index i is written to library
                // index i + 1. The duration is not clamped here.
                for (int i = 0; i < 2; i++)
                {
                    var parameter = Convert.ToInt32(value[i].Item1.TotalMilliseconds);
                    var level = value[i].Item2;
                    var result = Dll.HVSetEffectParam(i + 1, parameter, level);
                    ErrorHandler.HandleError(result, null);
                }
            }
        }

        /// <summary>
        /// Filled once in the constructor with exactly threadCount contexts and never changed
        /// afterwards.
        /// </summary>
        public IReadOnlyList<IHitVoiceThreadSynthesizer> ThreadContexts { get; }

        #endregion

        public string ConvertToSymbol(string text)
        {
            Logger.OnTrace()?.ZLogTraceWithPayload(new {text}, "発音記号変換開始。");

            // Null or empty text returns an empty string without taking a thread context.
            if (text.IsNullOrEmpty())
                return "";

            // Blocks the calling thread until some context reports it is not busy.
            var hv = GetThreadContext();
            var symbol = hv.MakeSym(text);

            // The bool returned by CheckSym is not used; the symbol string is returned whatever it
            // reports.
            hv.CheckSym(symbol);

            return symbol;
        }

        public async Task<string> ConvertToSymbolAsync(string text, CancellationToken cancellationToken)
        {
            Logger.OnTrace()?.ZLogTraceWithPayload(new {text}, "発音記号変換開始。");

            // Waits for a free context without blocking a thread. Cancellation is observed both
            // while waiting and during the delay. Unlike the synchronous version, the text goes to
            // MakeSym with no empty check.
            var hv = await GetThreadContextAsync(cancellationToken).ConfigureAwait(false);
            var symbol = hv.MakeSym(text);

            hv.CheckSym(symbol);

            return symbol;
        }

        public bool CheckSymbol(string sym)
        {
            Logger.OnTrace()?.ZLogTraceWithPayload(new {sym}, "発音記号チェック開始。");

            var hv = GetThreadContext();
            return hv.CheckSym(sym);
        }

        #region Dictionary

        public abstract IHitVoiceDictionaryOperation OpenDictionary();

        /// <summary>
        /// Replaces the whole user dictionary: it is cleared, each entry is registered with 1 as
        /// the second argument, and the result is saved. An empty list leaves a saved, empty
        /// dictionary. The using declaration disposes the operation even if registration or saving
        /// throws.
        /// </summary>
        public void UpdateDictionary(IReadOnlyList<Dictionary.HitVoiceEntry> entries)
        {
            using var opr = OpenDictionary();

            opr.Clear();
            foreach (var entry in entries)
                opr.RegWordEx2(entry, 1);
            opr.Save();
        }

        #endregion

        public void Dispose()
        {
            // The library is terminated while its work buffer is still allocated. HVTermLib goes
            // through Dll, so Dll is disposed last.
            Dll.HVTermLib();
            Marshal.FreeCoTaskMem(Buffer);
            Dll.Dispose();
        }

        /// <summary>
        /// Picks the first context whose IsBusy is false, scanning in thread-number order. It does
        /// not mark the context busy itself.
        /// </summary>
        protected IHitVoiceThreadSynthesizer GetThreadContext()
        {
            IHitVoiceThreadSynthesizer synthesizer; ;

            while (true)
            {

                synthesizer = ThreadContexts.FirstOrDefault(x=>x.IsBusy == false);

                if (synthesizer != null)
                    break;

                // Sleep(0) gives up the rest of the time slice so busy contexts can finish. With
                // no timeout, the loop continues until a context frees up.
                Thread.Sleep(0);
            }
            

            return synthesizer;
        }

        protected async Task<IHitVoiceThreadSynthesizer> GetThreadContextAsync(
            CancellationToken cancellationToken)
        {
            IHitVoiceThreadSynthesizer synthesizer;

            while (true)
            {

                // Checked at the start of each round, so a token that is already cancelled throws
                // before any context is picked.
                cancellationToken.ThrowIfCancellationRequested();

                synthesizer = ThreadContexts.FirstOrDefault(x=>x.IsBusy == false);

                if (synthesizer != null)
                    break;

                // Polls every 50 ms. When the token is cancelled during the wait, Task.Delay
                // throws TaskCanceledException, which ends the loop.
                await Task.Delay(50, cancellationToken);
            }
            

            return synthesizer;
        }

        /// <summary>
        /// When either pipe end is missing, it returns without doing any work. Otherwise it
        /// stretches the audio by ratio at a 22050 Hz sample rate.
        /// </summary>
        protected static async Task FastModeAsync(float ratio, PipeReader? reader, PipeWriter? writer,
            CancellationToken cancellationToken)
        {
            if (reader is null || writer is null)
            {
                await Task.CompletedTask;
                return;
            }

            // Stretch runs synchronously on the calling thread. The writer is completed only after
            // it returns.
            PipePicolaTimeStretcher.Stretch(reader, writer, ratio, 22050);
            // Completing with no exception marks a normal end, so the reader on the other side
            // sees end of stream instead of waiting for more data.
            await writer.CompleteAsync(null).ConfigureAwait(false);
        }

        protected static async Task TrimTailAsync(
            PipeReader? reader,
            PipeWriter? writer,
            int endPause,
            CancellationToken cancellationToken)
        {
            if (reader is null || writer is null)
            {
                await Task.CompletedTask;
                return;
            }

            // Maps the end-pause index to the length of trailing audio kept, in seconds. Indexes
            // outside 0 to 9 fall back to 0.6, the same as index 4.
            double sec = endPause switch
            {
                0 => 0.1,
                1 => 0.2,
                2 => 0.3,
                3 => 0.4,
                4 => 0.6,
                5 => 0.8,
                6 => 1.0,
                7 => 1.5,
                8 => 2.0,
                9 => 2.5,
                _ => 0.6
            };

            // The audio is taken as 22050 Hz, 16-bit, mono, which is 44100 bytes per second.
            var format = new WaveFormat(22050, 16, 1);
            // For example, index 4 gives 0.6 s, so 600 ms, and 44100 × 0.6 = 26460 bytes. That
            // count is already a multiple of the 2-byte block, so no rounding is needed.
            int receaveSize = format.ConvertLatencyToByteSize(Convert.ToInt32(sec * 1000));

            await TrimSilenceFilter.TrimTail(reader, writer, receaveSize, cancellationToken).ConfigureAwait(false);
            // The writer is completed only after trimming finishes, so the downstream reader sees
            // the trimmed tail before end of stream.
            await writer.CompleteAsync(null).ConfigureAwait(false);
        }


    }
}
