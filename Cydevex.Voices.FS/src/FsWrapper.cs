/*
 * Wraps one native speech-synthesis engine instance in a managed class. The constructor creates
 * the instance handle, loads the language dictionary, wave dictionary and prosody database named
 * by the voice, and then pushes default settings. Properties read and write the PCM type, language
 * modes and wave parameters straight through native calls, so no value is cached in this class.
 * Synthesis encodes text or a phonetic string to Shift JIS, prepares the engine, pulls audio
 * chunks into an IBufferWriter until the engine stops returning CONTINUE, and stops the engine in
 * a finally block. The user dictionary members target either a file path or the in-memory
 * dictionary through the same find, register and erase calls.
 */
using System.Buffers;
using System.IO;
using System.Text;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Text;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.FS.Dictionary;
using Cydevex.Voices.FS.Interop;
using Cydevex.Voices.FS.Parameters;
using Cydevex.Voices.FS.Setting;
using Cydevex.Voices.FS.Voice;
using Microsoft.Extensions.Logging;
using ZLogger;

namespace Cydevex.Voices.FS;

[Logging("StaticLogger", "_logger")]
public sealed partial class FsWrapper : IDisposable
{
    /// <summary>
    /// シフトJISエンコーディング
    /// </summary>
    private static readonly Encoding SJis;

    /// <summary>
    /// 合成ライブラリ
    /// </summary>
    private readonly FsDll _dll;

    /// <summary>
    /// インスタンスハンドル
    /// </summary>
    private readonly nint _instance;

    /// <summary>
    /// Runs once per process, before the first instance is built. The logger and the encoding it
    /// sets up are static, so every FsWrapper shares them.
    /// </summary>
    static FsWrapper()
    {
        StaticLogger = LogManager.CreateLogger(nameof(FsWrapper));
        CodePageInitializer.Initialize();
        SJis = Encoding.GetEncoding(932);
    }

    public FsWrapper(FsDll dll, FsVoice fsVoice)
    {
        FsVoice = fsVoice;
        _dll = dll;
        // The handle must exist first, because the dictionary loads and ApplySettings below all
        // pass _instance to the engine.
        _dll.ATTS_create(out _instance).Check();

        LoadLanguageDictionary(fsVoice.LangDic);
        LoadWaveDictionary(fsVoice.WaveDic);
        LoadPronounceDatabase(fsVoice.ProsDb);

        // Runs only after all three dictionaries are loaded. A new FsSetting supplies the starting
        // values, and a later ApplySettings call overwrites these same properties.
        ApplySettings(new FsSetting());
    }

    public FsVoice FsVoice { get; }

    // ReSharper disable once InconsistentNaming
    public PcmType PcmType
    {
        get
        {
            // Queried from the engine on every read. Nothing is stored in a field, so the value
            // reflects any change made directly through the engine.
            var result = _dll.ATTS_getPcmType(_instance, out var type);
            result.Check();
            return type;
        }
        set
        {
            var result = _dll.ATTS_setPcmType(_instance, value);
            result.Check();
        }
    }

    public LangParameterNumeric LangParameterNumeric
    {
        get => GetLanguageParameter<LangParameterNumeric>(LangPrameterKind.ATTS_D_MODE_NUMERIC);
        set => SetLanguageParameter(LangPrameterKind.ATTS_D_MODE_NUMERIC, value);
    }

    public LangParameterSign LangParameterSign
    {
        get => GetLanguageParameter<LangParameterSign>(LangPrameterKind.ATTS_D_MODE_SIGN);
        set => SetLanguageParameter(LangPrameterKind.ATTS_D_MODE_SIGN, value);
    }

    public LangParameterParse LangParameterParse
    {
        get => GetLanguageParameter<LangParameterParse>(LangPrameterKind.ATTS_D_MODE_PARSE);
        set => SetLanguageParameter(LangPrameterKind.ATTS_D_MODE_PARSE, value);
    }

    public LangParameterTextCommand LangParameterTextCommand
    {
        get => GetLanguageParameter<LangParameterTextCommand>(LangPrameterKind.ATTS_D_MODE_TEXTCOMMAND);
        set => SetLanguageParameter(LangPrameterKind.ATTS_D_MODE_TEXTCOMMAND, value);
    }

    public LangParameterOutCharWidth LangParameterOutCharWidth
    {
        get => GetLanguageParameter<LangParameterOutCharWidth>(LangPrameterKind.ATTS_D_MODE_OUTCHAR_WIDTH);
        set => SetLanguageParameter(LangPrameterKind.ATTS_D_MODE_OUTCHAR_WIDTH, value);
    }

    /// <summary>
    /// Returns the minimum, maximum and current value from a single native call. The double
    /// properties such as Speed expose only Value, so a caller that needs the range must use these
    /// members.
    /// </summary>
    public WaveParameterValue SpeedWaveParameterValue => GetWaveParameter(WavePrameterKind.ATTS_D_PARAM_SPEED);

    public double Speed
    {
        get => GetWaveParameter(WavePrameterKind.ATTS_D_PARAM_SPEED).Value;
        // SetWaveParameter logs a failed result instead of throwing, so an out-of-range value
        // leaves the engine unchanged without raising an error.
        set => SetWaveParameter(WavePrameterKind.ATTS_D_PARAM_SPEED, value);
    }

    public WaveParameterValue PitchWaveParameterValue => GetWaveParameter(WavePrameterKind.ATTS_D_PARAM_PITCH);

    public double Pitch
    {
        get => GetWaveParameter(WavePrameterKind.ATTS_D_PARAM_PITCH).Value;
        set => SetWaveParameter(WavePrameterKind.ATTS_D_PARAM_PITCH, value);
    }

    public WaveParameterValue VolumeWaveParameterValue => GetWaveParameter(WavePrameterKind.ATTS_D_PARAM_VOLUME);

    public double Volume
    {
        get => GetWaveParameter(WavePrameterKind.ATTS_D_PARAM_VOLUME).Value;
        set => SetWaveParameter(WavePrameterKind.ATTS_D_PARAM_VOLUME, value);
    }

    public WaveParameterValue IntonationWaveParameterValue => GetWaveParameter(WavePrameterKind.ATTS_D_PARAM_INTONATION);

    public double Intonation
    {
        get => GetWaveParameter(WavePrameterKind.ATTS_D_PARAM_INTONATION).Value;
        set => SetWaveParameter(WavePrameterKind.ATTS_D_PARAM_INTONATION, value);
    }

    public WaveParameterValue ToneWaveParameterValue => GetWaveParameter(WavePrameterKind.ATTS_D_PARAM_TONE);

    public double Tone
    {
        get => GetWaveParameter(WavePrameterKind.ATTS_D_PARAM_TONE).Value;
        set => SetWaveParameter(WavePrameterKind.ATTS_D_PARAM_TONE, value);
    }

    public WaveParameterValue EmphasiseWaveParameterValue => GetWaveParameter(WavePrameterKind.ATTS_D_PARAM_EMPHASIS);

    public double Emphasise
    {
        get => GetWaveParameter(WavePrameterKind.ATTS_D_PARAM_EMPHASIS).Value;
        set => SetWaveParameter(WavePrameterKind.ATTS_D_PARAM_EMPHASIS, value);
    }

    public WaveParameterValue MakeRatioWaveParameterValue =>
        GetWaveParameter(WavePrameterKind.ATTS_D_PARAM_WAVEMAKERATIO);

    public double MakeRatio
    {
        get => GetWaveParameter(WavePrameterKind.ATTS_D_PARAM_WAVEMAKERATIO).Value;
        set => SetWaveParameter(WavePrameterKind.ATTS_D_PARAM_WAVEMAKERATIO, value);
    }

    public WaveParameterValue SpeedRateWaveParameterValue => GetWaveParameter(WavePrameterKind.ATTS_D_PARAM_SPEED_RATE);

    public double SpeedRate
    {
        get => GetWaveParameter(WavePrameterKind.ATTS_D_PARAM_SPEED_RATE).Value;
        set => SetWaveParameter(WavePrameterKind.ATTS_D_PARAM_SPEED_RATE, value);
    }

    public void Dispose()
    {
        try
        {
            // Any exception from destroy is swallowed, so Dispose itself does not throw.
            _dll.ATTS_destroy(_instance);
        }
        catch (Exception)
        {
        }
    }

    // ReSharper disable once InconsistentNaming
    public void ApplySettings(FsSetting fsSetting)
    {
        // Applied in three groups: PCM type, then the language modes, then the wave parameters.
        // The language setters pass their result to Check while the wave setters only log
        // failures, so an exception can occur only in the first two groups, and it leaves the wave
        // parameters unapplied.
        PcmType = fsSetting.PcmType;

        LangParameterNumeric = fsSetting.LangParameterNumeric;
        LangParameterSign = fsSetting.LangParameterSign;
        LangParameterParse = fsSetting.LangParameterParse;
        LangParameterTextCommand = fsSetting.LangParameterTextCommand;
        LangParameterOutCharWidth = fsSetting.LangParameterOutCharWidth;

        Speed = fsSetting.Speed;
        Pitch = fsSetting.Pitch;
        Volume = fsSetting.Volume;
        Intonation = fsSetting.Intonation;
        Tone = fsSetting.Tone;
        Emphasise = fsSetting.Emphasise;
        MakeRatio = fsSetting.MakeRatio;
        SpeedRate = fsSetting.SpeedRate;
    }

    public void LoadUserDictionary(string? userDictionary)
    {
        // A null, empty or whitespace path makes this a no-op, and the native load is not called.
        if (string.IsNullOrWhiteSpace(userDictionary)) return;

        _dll.ATTS_loadDictionaryA(_instance, DictionaryKind.ATTS_D_DIC_KIND_USER, userDictionary, 0).Check();
    }

    public void UnloadUserDictionary(string? userDictionary)
    {
        // Uses the same no-op rule as LoadUserDictionary, so the two calls pair up for any given
        // input.
        if (string.IsNullOrWhiteSpace(userDictionary)) return;

        _dll.ATTS_unloadDictionaryA(_instance, DictionaryKind.ATTS_D_DIC_KIND_USER, userDictionary).Check();
    }

    public TATTSWaveDictionaryParameter? GetWaveDictionaryParameter(string? path)
    {
        // Returns null for a blank path; otherwise returns the parameter block that the engine
        // fills in for that loaded wave dictionary.
        if (string.IsNullOrWhiteSpace(path)) return null;

        _dll.ATTS_getDictionaryParamA(_instance, DictionaryKind.ATTS_D_DIC_KIND_WAVE, path, out var p).Check();
        return p;
    }

    /// <summary>
    /// 指定テキストを音声変換する。
    /// </summary>
    /// <param name="text">音声変換するテキスト文字列</param>
    /// <param name="writer">PCMデータの出力先バッファ</param>
    /// <param name="cancellationToken">キャンセルトークン</param>
    public void SynthesizeText(string text, IBufferWriter<byte> writer, CancellationToken cancellationToken)
    {
        // Cancellation is logged at debug level and any other exception at error level. Neither is
        // rethrown, so a caller sees only the bytes already written to the writer. Stop runs in
        // every case, including after a failed Prepare.
        try
        {
            Prepare(text);
            Generate(writer, cancellationToken);
        }
        catch (TaskCanceledException e)
        {
            _logger.OnDebug()?.ZLogDebug(e, e.Message);
        }
        catch (OperationCanceledException e)
        {
            _logger.OnDebug()?.ZLogDebug(e, e.Message);
        }
        catch (Exception e)
        {
            _logger.OnError()?.ZLogError(e, e.Message);
        }
        finally
        {
            Stop();
        }
    }

    public FsPhonetic GetPhonetic(string text)
    {
        // The text is encoded to Shift JIS and passed as a reference to its first byte plus its
        // byte count. The returned string, its size and the emoji flag are handed to FsPhonetic
        // together with _dll.
        var bytes = SJis.GetBytes(text);
        var size = bytes.Length;
        _dll.ATTS_getPhoneticStringA(_instance, in bytes.AsSpan().GetPinnableReference(), new nint(size), out var phoneticSs,
            out var phoneticSsSize, out var isEmoji).Check();

        return new FsPhonetic(_dll, phoneticSs, phoneticSsSize, isEmoji);
    }

    public void SynthesizeText(FsPhonetic text, IBufferWriter<byte> writer, CancellationToken cancellationToken)
    {
        // Same flow as the text overload. Only Prepare differs, because it sends the input as the
        // phonetic kind.
        try
        {
            Prepare(text);
            Generate(writer, cancellationToken);
        }
        catch (TaskCanceledException e)
        {
            _logger.OnDebug()?.ZLogDebug(e, e.Message);
        }
        catch (OperationCanceledException e)
        {
            _logger.OnDebug()?.ZLogDebug(e, e.Message);
        }
        catch (Exception e)
        {
            _logger.OnError()?.ZLogError(e, e.Message);
        }
        finally
        {
            Stop();
        }
    }

    public void CreateUserDictionary(string path)
    {
        // Creation happens only when no file exists at the path, so an existing dictionary file is
        // never overwritten.
        if (!File.Exists(path)) _dll.ATTS_createUserDictionaryA(_instance, path).Check();
    }

    public void RegisterWordToFile(VoiceDictionaryEntry e, string path)
    {
        var w = e.GenTATTSLngDicWordA();
        // The entry is converted to the native word struct and registered into the dictionary file
        // at path.
        _dll.ATTS_registWordA(_instance, UserDictonaryKind.ATTS_D_USERDIC_KIND_FILE, path, in w).Check();
    }

    public void EraseWordInFile(string word, string path)
    {
        // The engine search results are filtered again so that only entries whose notation equals
        // the word under current-culture comparison are erased. Each of those is removed by its
        // key.
        foreach (var (key, entry) in FindByWordInFile(word, path).Items)
            if (StringComparer.CurrentCulture.Equals(word, entry.notation))
                _dll.ATTS_eraseWordA(_instance, UserDictonaryKind.ATTS_D_USERDIC_KIND_FILE, path, key).Check();
    }

    public bool ContainsWordInFile(string word, string path)
    {
        // A notation with the find-all kind searches for that word. A null phonetic leaves the
        // reading unconstrained.
        var w = new TATTSLngDicWordA
        {
            notation = word, phonetic = null, kind = UserDicWordKind.ATTS_D_POS_FIND_ALL, Next = default
        };
        _dll.ATTS_findWordA(_instance, UserDictonaryKind.ATTS_D_USERDIC_KIND_FILE, path, in w, out var p, out var s)
            .Check();
        // s is the number of matches the engine reports, so any count from one upward means the
        // word is present.
        return s >= 1;
    }

    public FsUserDicEntries FindByWordInFile(string word, string path)
    {
        var w = new TATTSLngDicWordA
        {
            notation = word, phonetic = null, kind = UserDicWordKind.ATTS_D_POS_FIND_ALL, Next = default
        };
        _dll.ATTS_findWordA(_instance, UserDictonaryKind.ATTS_D_USERDIC_KIND_FILE, path, in w, out var p, out var s)
            .Check();
        // The returned FsUserDicEntries holds the native pointer and the count for the caller to
        // read.
        return new FsUserDicEntries(_dll, p, s);
    }

    public FsUserDicEntries EnumWordsInFile(string path)
    {
        // A null notation with the find-all kind enumerates every word in the dictionary instead
        // of searching for one.
        var w = new TATTSLngDicWordA
        {
            notation = null, phonetic = null, kind = UserDicWordKind.ATTS_D_POS_FIND_ALL, Next = default
        };
        _dll.ATTS_findWordA(_instance, UserDictonaryKind.ATTS_D_USERDIC_KIND_FILE, path, in w, out var p, out var s)
            .Check();
        return new FsUserDicEntries(_dll, p, s);
    }

    public IEnumerable<VoiceDictionaryEntry> EnumEntriesInFile(string path)
    {
        var w = new TATTSLngDicWordA
        {
            notation = null, phonetic = null, kind = UserDicWordKind.ATTS_D_POS_FIND_ALL, Next = default
        };
        _dll.ATTS_findWordA(_instance, UserDictonaryKind.ATTS_D_USERDIC_KIND_FILE, path, in w, out var p, out var s)
            .Check();
        using var dics = new FsUserDicEntries(_dll, p, s);
        return dics.Items.Select(kv => kv.Value.GenVoiceDictionaryEntry());
    }

    public void ResetWordInMemory(IReadOnlyList<VoiceDictionaryEntry> entries)
    {
        // Clearing first means the memory dictionary ends up holding exactly the given entries,
        // registered in list order.
        ClearWordInMemory();
        foreach (var e in entries)
            RegisterWordToMemory(e);
    }

    public void ClearWordInMemory()
    {
        // Erases by notation rather than by key, and skips entries with an empty notation.
        // EraseWordInMemory searches again for each notation, so when several entries share a
        // notation they are all removed on the first pass.
        foreach (var (_, entry) in EnumWordsInMemory().Items)
            if (entry.notation.IsNotNullOrEmpty())
                EraseWordInMemory(entry.notation);
    }

    public void RegisterWordToMemory(VoiceDictionaryEntry e)
    {
        var w = e.GenTATTSLngDicWordA();
        // The memory dictionary has no file, so the path argument is null.
        _dll.ATTS_registWordA(_instance, UserDictonaryKind.ATTS_D_USERDIC_KIND_MEMORY, null, in w).Check();
    }

    public void EraseWordInMemory(string word)
    {
        foreach (var (key, entry) in FindByWordInMemory(word).Items)
            if (StringComparer.CurrentCulture.Equals(word, entry.notation))
                _dll.ATTS_eraseWordA(_instance, UserDictonaryKind.ATTS_D_USERDIC_KIND_MEMORY, null, key).Check();
    }

    public bool ContainsWordInMemory(string word)
    {
        var w = new TATTSLngDicWordA
        {
            notation = word, phonetic = null, kind = UserDicWordKind.ATTS_D_POS_FIND_ALL, Next = default
        };
        _dll.ATTS_findWordA(_instance, UserDictonaryKind.ATTS_D_USERDIC_KIND_MEMORY, null, in w, out var p, out var s)
            .Check();
        return s >= 1;
    }

    public FsUserDicEntries FindByWordInMemory(string word)
    {
        var w = new TATTSLngDicWordA
        {
            notation = word, phonetic = null, kind = UserDicWordKind.ATTS_D_POS_FIND_ALL, Next = default
        };
        _dll.ATTS_findWordA(_instance, UserDictonaryKind.ATTS_D_USERDIC_KIND_MEMORY, null, in w, out var p, out var s)
            .Check();
        return new FsUserDicEntries(_dll, p, s);
    }

    public FsUserDicEntries EnumWordsInMemory()
    {
        var w = new TATTSLngDicWordA
        {
            notation = null, phonetic = null, kind = UserDicWordKind.ATTS_D_POS_FIND_ALL, Next = default
        };
        _dll.ATTS_findWordA(_instance, UserDictonaryKind.ATTS_D_USERDIC_KIND_MEMORY, null, in w, out var p, out var s)
            .Check();
        return new FsUserDicEntries(_dll, p, s);
    }

    public void ResetLangParameters()
    {
        _dll.ATTS_resetLngParameter(_instance).Check();
    }

    public void ResetWaveParameters()
    {
        _dll.ATTS_resetWaveParameter(_instance).Check();
    }

    private void LoadLanguageDictionary(string langDictionary)
    {
        _dll.ATTS_loadDictionaryA(_instance, DictionaryKind.ATTS_D_DIC_KIND_LNG, langDictionary, 0).Check();
    }

    private void LoadWaveDictionary(string waveDictionary)
    {
        _dll.ATTS_loadDictionaryA(_instance, DictionaryKind.ATTS_D_DIC_KIND_WAVE, waveDictionary, 0).Check();
    }

    private void LoadPronounceDatabase(string prosDb)
    {
        _dll.ATTS_loadDictionaryA(_instance, DictionaryKind.ATTS_D_DIC_KIND_PROS, prosDb, 0).Check();
    }

    private void UnloadLanguageDictionary(string langDictionary)
    {
        _dll.ATTS_unloadDictionaryA(_instance, DictionaryKind.ATTS_D_DIC_KIND_LNG, langDictionary).Check();
    }

    private void UnloadWaveDictionary(string waveDictionary)
    {
        _dll.ATTS_unloadDictionaryA(_instance, DictionaryKind.ATTS_D_DIC_KIND_WAVE, waveDictionary).Check();
    }

    private void UnloadPronounceDatabase(string prosDb)
    {
        _dll.ATTS_unloadDictionaryA(_instance, DictionaryKind.ATTS_D_DIC_KIND_PROS, prosDb).Check();
    }

    private void Prepare(string text)
    {
        var bytes = SJis.GetBytes(text);
        var size = bytes.Length;
        // The bytes are pinned through a reference to their first element. For an empty string the
        // span is empty, and its pinnable reference is a null reference passed with size 0.
        _dll.ATTS_prepareA(_instance, InputKind.ATTS_D_INPUT_KIND_TEXT, in bytes.AsSpan().GetPinnableReference(), new nint(size), 0).Check();
    }

    private void Generate(IBufferWriter<byte> writer, CancellationToken cancellationToken)
    {
        FsResult result;
        do
        {
            // Checked before each chunk, so cancellation takes effect between native generate
            // calls rather than during one.
            cancellationToken.ThrowIfCancellationRequested();

            // GetSpan with no size hint lets the writer choose the chunk size. The engine is told
            // that length and must not write past it.
            var span = writer.GetSpan();
            // 生成
            result = _dll.ATTS_generateA(_instance, out span.GetPinnableReference(), new nint(span.Length), out var generatedSize, 0);
            // Only the bytes the engine reports as written are committed. For example, a 4096-byte
            // span that receives 1000 bytes advances the writer by 1000.
            writer.Advance(generatedSize.ToInt32());
        } while (result == FsResult.ATTS_RESULT_CONTINUE);
    }

    private void Stop()
    {
        // Called from the finally blocks, so the engine is stopped after every synthesis attempt,
        // whether it succeeded, was cancelled or failed.
        _dll.ATTS_stop(_instance).Check();
    }

    private void Prepare(FsPhonetic text)
    {
        // Only the phonetic string is encoded. It is sent with the phonetic input kind, so the
        // engine skips its text analysis step.
        var bytes = SJis.GetBytes(text.PhoneticString);
        var size = bytes.Length;
        _dll.ATTS_prepareA(_instance, InputKind.ATTS_D_INPUT_KIND_PHONETIC, in bytes.AsSpan().GetPinnableReference(), new nint(size), 0).Check();
    }

    private WaveParameterValue GetWaveParameter(WavePrameterKind wm)
    {
        var result = _dll.ATTS_getWaveParameter(_instance, wm, out var min, out var max, out var def);
        // A failed read is logged rather than thrown. Emphasis and wave make ratio are logged at
        // debug level, and every other kind at error level.
        if (result != FsResult.ATTS_RESULT_OK)
        {
            if (wm is WavePrameterKind.ATTS_D_PARAM_EMPHASIS or WavePrameterKind.ATTS_D_PARAM_WAVEMAKERATIO)
                _logger.OnDebug()?.ZLogDebugWithPayload(new
                {
                    WaveParameterKind = wm,
                    FsResult = result
                }, "GetWaveParameter()が失敗しました. {0}の値を取得しようとしました。", wm);
            else
                _logger.OnError()?.ZLogErrorWithPayload(new
                {
                    WaveParameterKind = wm,
                    FsResult = result
                }, "GetWaveParameter()が失敗しました. {0}の値を取得しようとしました。", wm);
        }

        // The value is returned even after a failure, so its fields hold whatever the native call
        // left in the out variables.
        return new WaveParameterValue
        {
            Min = min,
            Max = max,
            Value = def
        };
    }

    private void SetWaveParameter(WavePrameterKind wm, double value)
    {
        var result = _dll.ATTS_setWaveParameter(_instance, wm, value);
        // Uses the same logging rule as GetWaveParameter. No exception is raised, so the caller
        // cannot tell from this method whether the value was accepted.
        if (result != FsResult.ATTS_RESULT_OK)
        {
            if (wm is WavePrameterKind.ATTS_D_PARAM_EMPHASIS or WavePrameterKind.ATTS_D_PARAM_WAVEMAKERATIO)
                _logger.OnDebug()?.ZLogDebugWithPayload(new
                {
                    WaveParameterKind = wm,
                    Value = value,
                    FsResult = result
                }, "SetWaveParameter()が失敗しました. {0}の値を{1}に設定しようとしました。", wm, value);
            else
                _logger.OnError()?.ZLogErrorWithPayload(new
                {
                    WaveParameterKind = wm,
                    Value = value,
                    FsResult = result
                }, "SetWaveParameter()が失敗しました. {0}の値を{1}に設定しようとしました。", wm, value);
        }
    }

    private T GetLanguageParameter<T>(LangPrameterKind kind) where T : struct, Enum
    {
        _dll.ATTS_getLngParameter(_instance, kind, out var p).Check();

        // ReSharper disable once InconsistentNaming
        if (Enum.IsDefined(typeof(T), p)) return (T)Enum.ToObject(typeof(T), p);

        throw new ArgumentOutOfRangeException("", "value");
    }

    private void SetLanguageParameter<T>(LangPrameterKind kind, T value) where T : struct, Enum
    {
        // Convert.ToInt32 yields the enum's underlying numeric value, so a member defined as 2
        // reaches the engine as 2.
        _dll.ATTS_setLngParameter(_instance, kind, Convert.ToInt32(value)).Check();
    }
}
