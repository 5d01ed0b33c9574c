/*
 * Loads the synthesis library from a path and binds each export it uses to a typed delegate, so
 * callers reach native functions through the properties. Binding happens all at once in the
 * constructor: a missing export frees the library and rethrows, so a constructed instance has
 * every property set. Memory the library hands back through GetPhoneticString and FindWord is
 * released through ATTS_free, which FsPhonetic and FsUserDicEntries call.
 */
using System.Runtime.InteropServices;
using Cydevex.Voices.FS.Parameters;

namespace Cydevex.Voices.FS.Interop;

/// <summary>
/// 音声合成ライブラリ。ライブラリを読み込み、各エクスポートをデリゲートのプロパティとして公開する。
/// </summary>
public sealed class FsDll : IDisposable
{
    /// <summary>
    /// StdCall with CharSet.Ansi: each string parameter goes across as a zero-terminated
    /// single-byte copy that lives only for the call.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    public delegate FsResult Create(out nint instance);
    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    public delegate FsResult Instance(nint instance);
    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    public delegate FsResult GetPcmType(nint instance, out PcmType type);
    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    public delegate FsResult SetPcmType(nint instance, PcmType type);
    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    public delegate FsResult GetLngParameter(nint instance, LangPrameterKind kind, out int value);
    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    public delegate FsResult SetLngParameter(nint instance, LangPrameterKind kind, int value);
    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    public delegate FsResult GetWaveParameter(nint instance, WavePrameterKind kind, out double min, out double max, out double def);
    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    public delegate FsResult SetWaveParameter(nint instance, WavePrameterKind kind, double value);
    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    public delegate FsResult LoadDictionary(nint instance, DictionaryKind kind, string path, int flag);
    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    public delegate FsResult UnloadDictionary(nint instance, DictionaryKind kind, string path);
    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    public delegate FsResult GetDictionaryParam(nint instance, DictionaryKind kind, string path, out TATTSWaveDictionaryParameter parameter);
    /// <summary>
    /// "in byte text" passes the address of that byte, so the caller hands over the first element
    /// of a buffer together with its length; phonetic and size are what FsPhonetic copies and
    /// frees.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    public delegate FsResult GetPhoneticString(nint instance, in byte text, nint length, out nint phonetic, out nint size, out int isEmoji);
    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    public delegate FsResult Prepare(nint instance, InputKind kind, in byte text, nint length, int flag);
    /// <summary>
    /// The library writes into the buffer from its first byte and reports the count in written; a
    /// CONTINUE result means more audio remains.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    public delegate FsResult Generate(nint instance, out byte buffer, nint length, out nint written, int flag);
    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    public delegate FsResult CreateUserDictionary(nint instance, string path);
    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    public delegate FsResult RegistWord(nint instance, UserDictonaryKind kind, string? path, in TATTSLngDicWordA word);
    /// <summary>
    /// The key is a record pointer from FsUserDicEntries.Items and is usable only until that result
    /// is disposed.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    public delegate FsResult EraseWord(nint instance, UserDictonaryKind kind, string? path, nint key);
    /// <summary>
    /// list and count go to FsUserDicEntries, which walks the records and later frees the list.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    public delegate FsResult FindWord(nint instance, UserDictonaryKind kind, string? path, in TATTSLngDicWordA query, out nint list, out int count);
    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    public delegate void Free(nint buffer);

    /// <summary>
    /// Every delegate below points into this library, so none may be called after Dispose.
    /// </summary>
    private readonly nint _handle;

    /// <summary>
    /// 指定したパスのライブラリを読み込む。エクスポートが一つでも欠けていれば例外を送出する。
    /// </summary>
    /// <param name="path">AFS3AT3.DLL のパス</param>
    public FsDll(string path)
    {
        // NativeLibrary.Load throws if the library cannot be loaded, before any export is bound.
        _handle = NativeLibrary.Load(path);
        try
        {
            // nameof yields the property name, and that name is the export looked up, so renaming
            // a property changes the symbol searched for and makes loading fail.
            ATTS_create = Get<Create>(nameof(ATTS_create));
            ATTS_destroy = Get<Instance>(nameof(ATTS_destroy));
            ATTS_getPcmType = Get<GetPcmType>(nameof(ATTS_getPcmType));
            ATTS_setPcmType = Get<SetPcmType>(nameof(ATTS_setPcmType));
            ATTS_getLngParameter = Get<GetLngParameter>(nameof(ATTS_getLngParameter));
            ATTS_setLngParameter = Get<SetLngParameter>(nameof(ATTS_setLngParameter));
            ATTS_resetLngParameter = Get<Instance>(nameof(ATTS_resetLngParameter));
            ATTS_getWaveParameter = Get<GetWaveParameter>(nameof(ATTS_getWaveParameter));
            ATTS_setWaveParameter = Get<SetWaveParameter>(nameof(ATTS_setWaveParameter));
            ATTS_resetWaveParameter = Get<Instance>(nameof(ATTS_resetWaveParameter));
            ATTS_loadDictionaryA = Get<LoadDictionary>(nameof(ATTS_loadDictionaryA));
            ATTS_unloadDictionaryA = Get<UnloadDictionary>(nameof(ATTS_unloadDictionaryA));
            ATTS_getDictionaryParamA = Get<GetDictionaryParam>(nameof(ATTS_getDictionaryParamA));
            ATTS_getPhoneticStringA = Get<GetPhoneticString>(nameof(ATTS_getPhoneticStringA));
            ATTS_prepareA = Get<Prepare>(nameof(ATTS_prepareA));
            ATTS_generateA = Get<Generate>(nameof(ATTS_generateA));
            ATTS_stop = Get<Instance>(nameof(ATTS_stop));
            ATTS_createUserDictionaryA = Get<CreateUserDictionary>(nameof(ATTS_createUserDictionaryA));
            ATTS_registWordA = Get<RegistWord>(nameof(ATTS_registWordA));
            ATTS_eraseWordA = Get<EraseWord>(nameof(ATTS_eraseWordA));
            ATTS_findWordA = Get<FindWord>(nameof(ATTS_findWordA));
            ATTS_free = Get<Free>(nameof(ATTS_free));
        }
        catch
        {
            // Without this free a failed bind would leave the library loaded with nothing left to
            // release it.
            NativeLibrary.Free(_handle);
            throw;
        }
    }

    public Create ATTS_create { get; }
    public Instance ATTS_destroy { get; }
    public GetPcmType ATTS_getPcmType { get; }
    public SetPcmType ATTS_setPcmType { get; }
    public GetLngParameter ATTS_getLngParameter { get; }
    public SetLngParameter ATTS_setLngParameter { get; }
    public Instance ATTS_resetLngParameter { get; }
    public GetWaveParameter ATTS_getWaveParameter { get; }
    public SetWaveParameter ATTS_setWaveParameter { get; }
    public Instance ATTS_resetWaveParameter { get; }
    public LoadDictionary ATTS_loadDictionaryA { get; }
    public UnloadDictionary ATTS_unloadDictionaryA { get; }
    public GetDictionaryParam ATTS_getDictionaryParamA { get; }
    public GetPhoneticString ATTS_getPhoneticStringA { get; }
    public Prepare ATTS_prepareA { get; }
    public Generate ATTS_generateA { get; }
    public Instance ATTS_stop { get; }
    public CreateUserDictionary ATTS_createUserDictionaryA { get; }
    public RegistWord ATTS_registWordA { get; }
    public EraseWord ATTS_eraseWordA { get; }
    public FindWord ATTS_findWordA { get; }

    /// <summary>
    /// ライブラリが確保した発音記号列・単語一覧を解放する。
    /// </summary>
    public Free ATTS_free { get; }

    public void Dispose()
    {
        NativeLibrary.Free(_handle);
    }

    /// <summary>
    /// GetExport throws when the name is absent, which is what sends the constructor to its catch;
    /// the delegate uses the calling convention from its type's attribute.
    /// </summary>
    private T Get<T>(string name) where T : Delegate
        => Marshal.GetDelegateForFunctionPointer<T>(NativeLibrary.GetExport(_handle, name));
}
