/*
 * Loads a native speech library and one wrapper per voice found in a voice folder, then publishes
 * the results through reactive properties. The engine option paths and the use-mode flags are
 * merged into an init pack, and Init turns that pack into an instance pack holding the library,
 * the wrappers, their voices and a status text. When the pack changes, OnReInitialize builds new
 * resources, disposes the old ones under _lock and swaps the properties. Dictionary updates are
 * pushed into the live wrappers under the same lock, and each new voice list is handed on to the
 * voice provider. Fix, FindDll and FindVoice search folders and can write the found paths back
 * into the engine option.
 */
using Microsoft.Extensions.Logging;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions;
using Cydevex.Extensions.Collections;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Location;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Options;
using Cydevex.Extensions.Text;
using Cydevex.Voices.FS.Auth;
using Cydevex.Voices.FS.Dictionary;
using Cydevex.Voices.FS.Interop;
using Cydevex.Voices.FS.Setting;
using Cydevex.Voices.FS.Voice;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using ZLogger;
using IoDirectory = System.IO.Directory;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;

namespace Cydevex.Voices.FS
{
    /// <summary>
    /// FineSpeech処理システム。
    /// 初期化リソースの生成、libfsの差し替え、voiceフォルダーの走査、そして次に再度生成といった一連の流れ合わせて、このクラスで扱う。
    /// </summary>
    [Disposable("_d")]
    [Logging("StaticLogger", "_logger")]
    public sealed partial class FsVoiceSynthesizeSystem : IDisposable
    {
        /// <summary>
        /// Created once for the type and named in the Logging attribute together with _logger,
        /// which the error paths of InitDll and InitWrapper write to.
        /// </summary>
        [IgnoreDataMember]
        private static readonly ILogger StaticLogger = LogManager.CreateLogger(nameof(FsVoiceSynthesizeSystem));

        /// <summary>
        /// Guards the wrapper list so that OnUpdateDictionary never resets dictionaries on wrappers
        /// that OnReInitialize is disposing and replacing at the same moment.
        /// </summary>
        private readonly object _lock = new object();

        private readonly IOptionsOwner<FsSetting> _settingManager;
        private readonly FsVoiceProvider _voiceProvider;
        /// <summary>
        /// Supplies the DLL and voice folder paths. Fix assigns CurrentValue on this same object,
        /// whose stream also feeds InitInfo.
        /// </summary>
        private readonly FsVoiceEngineOptionOwner _engineOption;
        /// <summary>
        /// IsSupported gates DLL loading, searching and validation, and Checker is passed to every
        /// voice folder search and check.
        /// </summary>
        private readonly IFsVoiceUseMode _useMode;
        /// <summary>
        /// Read once for a dictionary snapshot on each init, and subscribed to for later dictionary
        /// changes.
        /// </summary>
        private readonly FineSpeechDataStoreProvider _dataStoreProvider;

        [IgnoreDataMember]
        private bool disposedValue;
        [IgnoreDataMember]
        private readonly CompositeDisposable _d = new CompositeDisposable();

        public FsVoiceSynthesizeSystem(IFsVoiceUseMode useMode,
            FsVoiceEngineOptionOwner engineOption,
            IOptionsOwner<FsSetting> settingManager,
            FsVoiceProvider voiceProvider,
            FineSpeechDataStoreProvider dataStoreProvider)
        {
            _settingManager = settingManager;
            _voiceProvider = voiceProvider;
            _engineOption = engineOption;
            _useMode = useMode;
            _dataStoreProvider = dataStoreProvider;

            // Emits a new init pack whenever the option, the supported flag or the checker
            // changes, and DistinctUntilChanged drops equal packs. The seed is built from the
            // current values so that Init can run right away below.
            InitInfo = engineOption
                .CombineLatest(useMode.IsSupported, useMode.Checker, (delta, supported, checker) => new FsSynthesizerInitPack(delta.DllFile.Path, delta.VoiceDirectory.Path, supported, checker))
                .DistinctUntilChanged()
                .ToReadOnlyReactivePropertySlim(new FsSynthesizerInitPack(
                    engineOption.CurrentValue.DllFile.Path, 
                    engineOption.CurrentValue.VoiceDirectory.Path, 
                    useMode.IsSupported.Value,
                    useMode.Checker.Value))
                .AddTo(_d);

            // Init runs synchronously here, so the DLL load and voice scan happen during
            // construction, before any subscription exists.
            Instance = new ReactivePropertySlim<FsSynthesizerInstancePack>(Init(InitInfo.Value)).AddTo(_d);
            // These four properties start from the parts of the first instance pack, and
            // OnReInitialize later overwrites all of them together.
            InternalDll = new ReactivePropertySlim<FsDll>(Instance.Value.Dll).AddTo(_d);
            InternalWrappers = new ReactivePropertySlim<IReadOnlyList<FsWrapper>>(Instance.Value.Wrappers).AddTo(_d);
            InternalFsVoices = new ReactivePropertySlim<IReadOnlyList<FsVoice>>(Instance.Value.Voices).AddTo(_d);
            InternalStatus = new ReactivePropertySlim<string>(Instance.Value.Status).AddTo(_d);

            // The public properties are the same objects as the internal ones, exposed only
            // through the read-only interface.
            Dll = InternalDll;
            Wrappers = InternalWrappers;
            FsVoices = InternalFsVoices;
            // Derived from InitInfo, so these show the requested paths even when loading them
            // failed.
            DllFile = InitInfo.Select(x => x.Dll.AsFilePath()).ToReadOnlyReactivePropertySlim(InitInfo.Value.Dll).AddTo(_d);
            VoiceDirectory = InitInfo.Select(x => x.Voice.AsDirectoryPath()).ToReadOnlyReactivePropertySlim(InitInfo.Value.Voice).AddTo(_d);
            // Revalidated whenever the path or the supported flag changes, independently of
            // whether the DLL was actually loaded.
            IsValidDll = DllFile.CombineLatest(useMode.IsSupported, (path, mode) => FsFiles.ValidateDllFile(path.FullPath, mode))
                .ToReadOnlyReactivePropertySlim(FsFiles.ValidateDllFile(DllFile.Value.FullPath, useMode.IsSupported.Value))
                .AddTo(_d);
            IsValidVoiceDir = VoiceDirectory.CombineLatest(useMode.Checker, (path, mode) => FsFiles.ValidateVoiceDirectory(path, mode))
                .ToReadOnlyReactivePropertySlim(FsFiles.ValidateVoiceDirectory(VoiceDirectory.Value, useMode.Checker.Value))
                .AddTo(_d);

            // True only with a loaded DLL and at least one wrapper. For example, a loaded DLL with
            // a missing voice folder gives an empty list and therefore false.
            Available = Dll.CombineLatest(Wrappers, (dll, list) => dll != null && list.Any())
                .ToReadOnlyReactivePropertySlim(false)
                .AddTo(_d);
            Status = InternalStatus;

            // OnReInitialize returns early for a pack equal to the one the constructor already
            // loaded, as long as that instance reports IsOk.
            InitInfo.DistinctUntilChanged().Subscribe(OnReInitialize).AddTo(_d);
            // Dictionary changes are applied to the wrappers that are live at that moment.
            dataStoreProvider.Subscribe(OnUpdateDictionary).AddTo(_d);
            // Each voice list published by a re-initialization is forwarded to the shared voice
            // provider.
            FsVoices.Subscribe(CommitFsVoices).AddTo(_d);
        }

        // Observeable/Subjects

        /// <summary>
        /// 初期化時の情報を格納したプロパティ。DI時に供給された設定と任意に入力された設定とを結合し、プロパティの初期値としている。
        /// </summary>
        internal ReadOnlyReactivePropertySlim<FsSynthesizerInitPack> InitInfo { get; }

        /// <summary>
        /// 実際にリソースの貯留を行っているプロパティ。<see cref="InternalDll"/>と<see cref="InternalWrappers"/>をくるんだレコード。
        /// </summary>
        internal ReactivePropertySlim<FsSynthesizerInstancePack> Instance { get; }

        /// <summary>
        /// 初期化したdllを格納するプロパティ。nullとなっている可能性もある。
        /// </summary>
        internal ReactivePropertySlim<FsDll> InternalDll { get; }
        /// <summary>
        /// 初期化したWrapperを格納するプロパティ。
        /// 
        /// <seealso cref="Wrappers"/>
        /// </summary>
        internal ReactivePropertySlim<IReadOnlyList<FsWrapper>> InternalWrappers { get; }
        /// <summary>
        /// 初期化したFsVoiceを格納するプロパティ。
        /// 
        /// <seealso cref="FsVoices"/>
        /// </summary>
        internal ReactivePropertySlim<IReadOnlyList<FsVoice>> InternalFsVoices { get; }
        /// <summary>
        /// 最後の初期化の結果をプレーンテキストで格納するプロパティ。
        /// </summary>
        internal ReactivePropertySlim<string> InternalStatus { get; }

        /// <summary>
        /// FsDllのラッパー。
        /// </summary>
        public IReadOnlyReactiveProperty<FsDll> Dll { get; }
        /// <summary>
        /// FsVoiceのラッパー。声の数だけのラッパー。
        /// </summary>
        public IReadOnlyReactiveProperty<IReadOnlyList<FsWrapper>> Wrappers { get; }
        /// <summary>
        /// 利用可能な発話者。
        /// </summary>
        public IReadOnlyReactiveProperty<IReadOnlyList<FsVoice>> FsVoices { get; }
        /// <summary>
        /// 初期化されたdllのパス。
        /// </summary>
        public IReadOnlyReactiveProperty<FilePath> DllFile { get; }
        /// <summary>
        /// 初期化されたvoiceフォルダーのパス。
        /// </summary>
        public IReadOnlyReactiveProperty<DirectoryPath> VoiceDirectory { get; }
        /// <summary>
        /// 初期化されたdllには、整合性がとれているとき：true、そうでないとき：falseを返す。
        /// </summary>
        public IReadOnlyReactiveProperty<bool> IsValidDll { get; }
        /// <summary>
        /// 初期化されたvoiceには、整合性がとれているとき：true、そうでないとき：falseを返す。
        /// </summary>
        public IReadOnlyReactiveProperty<bool> IsValidVoiceDir { get; }
        /// <summary>
        /// 初期化が完了していて<see cref="Dll"/>、<see cref="Wrappers"/>のいずれもが有効であるとき、trueを返す。
        /// </summary>
        public IReadOnlyReactiveProperty<bool> Available { get; }
        /// <summary>
        /// libfs初期化の結果をプレーンテキストで返す。
        /// </summary>
        public IReadOnlyReactiveProperty<string> Status { get; }

        // Methods

        /// <summary>
        /// Wrapperを取得する。
        /// </summary>
        /// <param name="name">fsVoice.Nameに該当する文字列。空のとき、最初のWrapperを返す。マッチするものが見つからないときはnull。</param>
        /// <returns></returns>
        public FsWrapper? GetFsWrapper(string name)
        {
            // An empty or whitespace name selects the first wrapper, and the result is null when
            // no wrappers are loaded.
            if (name.IsNullOrWhiteSpace())
            {
                return Wrappers.Value.FirstOrDefault();
            }
            // Matches through FsVoice.Is and returns null when no voice matches.
            return Wrappers.Value.FirstOrDefault(x => x.FsVoice.Is(name));
        }

        /// <summary>
        /// FsVoiceを取得する。
        /// </summary>
        /// <param name="voiceName">fsVoice.Nameに該当する文字列。マッチするものが見つからないときはnull。</param>
        /// <returns></returns>
        public FsVoice? GetVoice(string voiceName) => FsVoices.Value.FirstOrDefault(x => x.Is(voiceName));

        /// <summary>
        /// FsVoiceを取得する。
        /// </summary>
        /// <param name="languageTag">同名のものが見つからないとき、類似のものがあればそのFsVoiceを返す。ロケールの言語部を基準に基準に返す。</param>
        /// <returns></returns>
        public FsVoice? GetVoice(LanguageTag languageTag)
        => FsVoices.Value.FirstOrDefault(x => languageTag.LanguageScriptEquals(x.Language)) // 完全一致よりも弱い一致条件でまずFirst
        ?? FsVoices.Value.FirstOrDefault(x => languageTag.LanguageEquals(x.Language)); // 次にその場合も完全一致よりも簡易な条件
                                                                                       /// <summary>
                                                                                       /// FsVoiceを取得する。
                                                                                       /// </summary>
        /// <returns></returns>
        public FsVoice? GetVoice()=> FsVoices.Value.FirstOrDefault();

        /// <summary>
        /// 初期化情報からインスタンス情報を生成する。
        /// </summary>
        /// <param name="init">初期化に関する情報。</param>
        /// <returns>初期化したリソースと初期化情報をまとめたもの。</returns>
        private FsSynthesizerInstancePack Init(FsSynthesizerInitPack init)
        {
            // When InitDll returns null, InitWrapper returns an empty list with an empty status,
            // so the DLL message alone explains the failure.
            var (dll, errors1) = InitDll(init.Dll, init.Supported);
            var (list, errors2) = InitWrapper(dll, init.Voice, init.Supported, init.Checker);
            // Voices are projected from the wrappers, so both lists have the same length and
            // order. The statuses are joined with CRLF, for example an unsupported grade gives its
            // message followed by an empty line. The init pack is kept so OnReInitialize can
            // compare against it.
            return new FsSynthesizerInstancePack(dll, list, list.Select(x => x.FsVoice).ToReadOnlyList(), string.Join("\r\n", errors1, errors2), init);
        }

        /// <summary>
        /// Passing null makes FindDll and FindVoice search the default folders.
        /// </summary>
        public void FixDefault() => Fix(null);
        /// <summary>
        /// Checks the configured paths only, not whether they were loaded.
        /// </summary>
        public bool IsValid() => ValidateDll(_engineOption.CurrentValue.DllFile.Path) && ValidateVoice(_engineOption.CurrentValue.VoiceDirectory.Path);

        /// <summary>
        /// fsの自動検出結果で、FsVoiceSynthesizeから参照できるプロパティを更新する。
        /// 見つかったdllとvoiceフォルダーがいずれも有効な場合に、IOptionsSetter.CurrentValueを更新する。
        /// </summary>
        /// <param name="baseFolder">基点とするディレクトリ</param>
        /// <returns>設定を更新した場合はtrueを返す。</returns>
        public bool Fix(string? baseFolder)
        {
            // Returns true only when both a DLL and a voice folder are found and both pass
            // validation. Otherwise the option is left untouched.
            var dllFile = FindDll(baseFolder);
            if (dllFile != null)
            {
                var voiceDirectory = FindVoice(baseFolder);
                if(voiceDirectory!=null && ValidateDll(dllFile) && ValidateVoice(voiceDirectory))
                {
                    // Both paths are replaced in one copy and one assignment, so InitInfo sees a
                    // single change rather than two separate re-initializations.
                    _engineOption.CurrentValue = _engineOption.CurrentValue with { DllFile=new SpecialPath(dllFile), VoiceDirectory=new SpecialPath(voiceDirectory) };
                    return true;
                }
            }
            return false;
        }

        public string? FindDll(string? baseDirectory=null)
        {
            if (baseDirectory != null) return FsFiles.SearchDll(baseDirectory, _useMode.IsSupported.Value);
            else
            {
                // Folders are tried lazily in the order given by DefaultFolders, OfType drops null
                // results, and the first hit stops the search.
                return DefaultFolders().Select(x => FsFiles.SearchDll(x, _useMode.IsSupported.Value)).OfType<string>().FirstOrDefault();
            }
        }
        public string? FindVoice(string? baseDirectory = null)
        {
            if(baseDirectory!=null) return FsFiles.SearchVoice(baseDirectory , _useMode.Checker.Value);
            else
            {
                // Searched independently of FindDll, so in the default case the voice folder may
                // come from a different base folder than the DLL.
                return DefaultFolders().Select(x => FsFiles.SearchVoice(x, _useMode.Checker.Value)).OfType<string>().FirstOrDefault();
            }
        }

        public bool ValidateDll(string dll) => FsFiles.ValidateDllFile(dll,_useMode.IsSupported.Value);
        public bool ValidateVoice(string voice) => FsFiles.ValidateVoiceDirectory(voice, _useMode.Checker.Value);

        /// <summary>
        /// The yield order sets the search priority: the app folder first, then local and roaming
        /// user data.
        /// </summary>
        private static IEnumerable<string> DefaultFolders()
        {
            yield return (string)Directories.App;
            yield return (string)Directories.UserAppLocal;
            yield return (string)Directories.UserAppRoaming;
        }

        /// <summary>
        /// Dll生成に従事する。
        /// </summary>
        /// <param name="dll"></param>
        /// <param name="isSupported"></param>
        /// <returns></returns>
        private (FsDll? FsDll, string Status) InitDll(FilePath dll, bool isSupported)
        {
            // The grade check comes before the existence check, so an unsupported grade never
            // touches the file.
            if (!isSupported) return (null, "この製品グレードではサポートされていません。");
            if (dll.NotExists()) return (null, $"DLLファイル{dll}が存在しません。");
            try
            {
                // A constructor failure is caught below, logged, and turned into a null DLL with a
                // failure status.
                return (new FsDll(dll.GetReadPathOrThrow()), $"DLLを正常に読み込みました。");
            }
            catch (Exception e)
            {
                _logger.OnError()?.ZLogError(e, $"FsDllの初期化に失敗しました。");
                return (null, $"DLLの読み込みに失敗しました。");
            }
        }

        /// <summary>
        /// Voice生成及び、音声辞書登録に従事する。
        /// </summary>
        /// <param name="dll"></param>
        /// <param name="voice"></param>
        /// <param name="isSupported"></param>
        /// <returns></returns>
        private (IReadOnlyList<FsWrapper> FsVoice, string Status) InitWrapper(FsDll? dll, DirectoryPath voice, bool isSupported , FsVoiceChecker checker)
        {
            // Returns empty statuses in these two cases because InitDll has already reported the
            // reason.
            if (!isSupported) return (Array.Empty<FsWrapper>(), $"");
            if (dll == null)  return (Array.Empty<FsWrapper>(), $"");
            if (!IoDirectory.Exists( voice )) return (Array.Empty<FsWrapper>(), $"音声ファイルフォルダーファイル{voice}が存在しません。");
            // The dictionary snapshot is taken once, so every new wrapper starts from the same
            // entries.
            try
            {
                // スナップショットを取ってからvoiceを初期化
                var dic = _dataStoreProvider.GetEntries();

                // ToList forces every wrapper to be created inside the try, so a failure while
                // loading any voice is caught here.
                var fsVoice = FsVoiceFactory.Initialize(voice, checker)
                    .Select(fsVoice =>Initialize(dll, fsVoice, dic)
                    )
                    .ToList()
                    .ToDisposableReadOnlyList();
                // For example, three voices give the status 3音声を初期化しました。
                return (fsVoice, $"{fsVoice.Count}音声を初期化しました。");
            }
            catch (Exception e)
            {
                _logger.OnError()?.ZLogError(e, $"音声の初期化に失敗しました。");
                return (Array.Empty<FsWrapper>(), $"音声の読み込みに失敗しました。");
            }
        }

        /// <summary>
        /// Creates the wrapper and loads the dictionary snapshot into it before returning it.
        /// </summary>
        internal static FsWrapper Initialize(FsDll dll, FsVoice voice, IReadOnlyList<VoiceDictionaryEntry> dictionarySnapShot)
        {
            var wrapper = new FsWrapper(dll, voice);
            wrapper.ResetWordInMemory(dictionarySnapShot);
            return wrapper;
        }

        // 辞書更新
        private void OnUpdateDictionary(IReadOnlyList<VoiceDictionaryEntry> obj)
        {
            // Held for the whole loop, so a concurrent re-initialization waits until every wrapper
            // has been reset.
            lock (_lock)
            {
                foreach (var wrapper in Wrappers.Value)
                {
                    wrapper.ResetWordInMemory(obj);
                }
            }
        }

        /// <summary>
        /// Re-initializes when the pack differs, or when the pack is equal but the current instance
        /// is not OK, which allows a retry with the same settings. Init runs outside the lock, so
        /// the new resources are built while the old ones are still in use.
        /// </summary>
        private void OnReInitialize(FsSynthesizerInitPack init)
        {
            // 必要な情報をクライアントから取得して比較し、同一の場合はスキップする
            if (Instance.Value.FsSynthesizerInitPack.Equals(init) && Instance.Value.IsOk()) return;

            // dll, voice directory, supported フラグのいずれかに変更がある場合
            var delta = Init(init);

            lock (_lock)
            {
                // Old wrappers are disposed before the DLL they were created from.
                if (InternalWrappers.Value != null)
                {
                    if (InternalWrappers.Value.Count > 0)
                    {
                        // 旧voiceの破棄
                        foreach (var voice in InternalWrappers.Value)
                        {
                            voice.Dispose();
                        }
                    }
                }

                // The DLL is disposed only after all of its wrappers have been released.
                if (InternalDll.Value is not null)
                {
                    InternalDll.Value.Dispose();
                }

                // All of these are set inside the lock. Setting InternalFsVoices runs
                // CommitFsVoices, and setting InternalDll and InternalWrappers recomputes
                // Available.
                Instance.Value = delta;
                InternalDll.Value = delta.Dll;
                InternalWrappers.Value = delta.Wrappers;
                InternalFsVoices.Value = delta.Voices;
                InternalStatus.Value = delta.Status;
            }
        }
        private void CommitFsVoices(IReadOnlyList<FsVoice> voices)
        {
            // Keeps the provider's list identical to the list most recently published here.
            _voiceProvider.FsVoices.Value = voices;
        }

        /// <summary>
        /// Distinct keeps the first voice per language under LanguageTagEqualityComparer, so the
        /// result preserves the order in which languages first appear.
        /// </summary>
        internal static IReadOnlyList<LanguageTag> LanguageTags(IReadOnlyList<FsVoice> x) => x.Select(y => y.Language).Distinct(LanguageTagEqualityComparer.Instance).ToArray();
    }
}
