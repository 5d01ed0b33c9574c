/*
 * View model for the voice settings screen. It hands the synthesis system's live state
 * (availability, directory and DLL validity, status text, voice list) straight to the view and
 * derives a list of voice display names from it. Its commands find the engine automatically or by
 * a chosen folder, open the user, mute and SAPI dictionaries, start or cancel a test play, and
 * reset or save both option sets. Every command and derived property is added to `_d` so that they
 * are disposed together.
 */
namespace Cydevex.JukeDoX4.Voices.FS.Setting;

using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Microsoft.Extensions.Logging;
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Logging;
using Cydevex.JukeDoX.Dictionary;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.Voices.FS;
using Cydevex.Voices.FS.Auth;
using Cydevex.Voices.FS.Setting;
using Cydevex.Voices.FS.Voice;

/// <summary>
/// FsVoice 設定画面のビューモデルを表します
/// </summary>
[Cydevex.SourceGenerators.Disposable.Disposable("_d")]
public sealed partial class FsVoiceFileControlViewModel : BindableBase, Extensions.WPF.ViewModels.IHeaderItemAware
{
	private readonly ILogger<FsVoiceFileControlViewModel> _logger;
	/// <summary>
	/// Kept so that `SampleText` can expose the test player's own sample text property.
	/// </summary>
	private readonly FsVoiceTestPlay _testPlay;

	/// <summary>
	/// <see cref="FsVoiceFileControlViewModel"/> クラスの新しいインスタンスを初期化します。
	/// </summary>
	public FsVoiceFileControlViewModel(
		FsSettingOwner settingManager,
		FsVoiceEngineOptionOwner engineOption,
		FsVoiceSynthesizeSystem synthesizeSystem,
		IFsVoiceUseMode fsVoiceUseMode,
		FsVoiceTestPlay testPlay,
		IDictionaryService dictionaryService)
	{
		_logger = LogManager.CreateLogger<FsVoiceFileControlViewModel>();
		this.Header = "個人向け高品質日本語音声設定";

		this.SynthesizeSystem = synthesizeSystem;
		this.SettingOwner = settingManager;
		this.EngineOption = engineOption;
		_testPlay = testPlay;
		// `Voices` is the system's own property, so the view sees each new voice list as it
		// arrives.
		this.Voices = synthesizeSystem.FsVoices;
		// Maps each new voice list to an array of its display names. The seed value is built from
		// `Voices.Value`, so names are there before any change. For example, voices shown as "A"
		// and "B" give ["A", "B"].
		this.VoiceNames = this.Voices
			.Select(x => x.Select(v => v.DisplayName).ToArray())
			.ToReadOnlyReactivePropertySlim(this.Voices.Value.Select(x => x.DisplayName).ToArray())
			.AddTo(_d);
		// These four reference the system's properties directly rather than copying them, so
		// availability, validity and status update live.
		this.Available = SynthesizeSystem.Available;
		this.IsValidVoiceDirectory = this.SynthesizeSystem.IsValidVoiceDir;
		this.IsValidDllFile = this.SynthesizeSystem.IsValidDll;
		this.Status = this.SynthesizeSystem.Status;

		// Never disabled: it runs the system's default lookup whatever the current state is.
		this.SearchDefault = new ReactiveCommand()
			.WithSubscribe(synthesizeSystem.FixDefault)
			.AddTo(_d);

		this.Search = new ReactiveCommand()
			.WithSubscribe(this.OnSearch)
			.AddTo(_d);

		// Can run only while `Available` is true. `initialValue: true` makes it enabled until
		// `Available` first reports a value.
		this.ShowDictionary = SynthesizeSystem.Available
			.ToReactiveCommand(initialValue: true)
			.WithSubscribe(() => dictionaryService.ShowDictionary(DictionaryType.User))
			.AddTo(_d);

		this.ShowMuteDictionary = SynthesizeSystem.Available
			.ToReactiveCommand(initialValue: true)
			.WithSubscribe(() => dictionaryService.ShowDictionary(DictionaryType.Mute))
			.AddTo(_d);

		this.ShowSapiDictionary = SynthesizeSystem.Available
			.ToReactiveCommand(initialValue: true)
			.WithSubscribe(() => dictionaryService.ShowDictionary(DictionaryType.Sapi))
			.AddTo(_d);

		// Enablement follows the test player's `CanTestPlay`, and the command calls the player
		// directly.
		this.TestPlay = testPlay.CanTestPlay.ToReactiveCommand(initialValue: true)
			.WithSubscribe(testPlay.TestPlay)
			.AddTo(_d);

		// Enabled by `CanCancel`, which is a separate signal from the one that enables `TestPlay`.
		this.CancelTestPlay = testPlay.CanCancel.ToReactiveCommand(initialValue: true)
			.WithSubscribe(testPlay.Cancel)
			.AddTo(_d);

		// `Reset` and `Save` have no condition and can always run.
		this.Reset = new ReactiveCommand()
			.WithSubscribe(this.OnReset)
			.AddTo(_d);

		this.Save = new ReactiveCommand()
			.WithSubscribe(this.OnSave)
			.AddTo(_d);
	}

	/// <summary>
	/// <see cref="FsSetting"/> オブジェクトを取得します。
	/// </summary>
	public FsSettingOwner SettingOwner { get; }

	/// <summary>
	/// <see cref="FsVoiceEngineOption"/> オブジェクトを取得します。
	/// </summary>
	public FsVoiceEngineOptionOwner EngineOption { get; }

	/// <summary>
	/// <see cref="FsVoiceSynthesizeSystem"/> オブジェクトを取得します。
	/// </summary>
	public FsVoiceSynthesizeSystem SynthesizeSystem { get; }

	/// <summary>
	/// DLL が配置されているディレクトリが有効であるかどうかを取得します。
	/// </summary>
	public IReadOnlyReactiveProperty<bool> IsValidVoiceDirectory { get; }

	/// <summary>
	/// DLL が有効であるかどうかを取得します。
	/// </summary>
	public IReadOnlyReactiveProperty<bool> IsValidDllFile { get; }

	/// <summary>
	/// 合成が実行可能であるかを取得します。
	/// </summary>
	public IReadOnlyReactiveProperty<bool> Available { get; set; }

	/// <summary>
	/// FsVoice の状態を表す文字列を取得します。
	/// </summary>
	public IReadOnlyReactiveProperty<string> Status { get; set; }

	/// <summary>
	/// VoiceType 一覧を取得します。
	/// </summary>
	public IReadOnlyReactiveProperty<IReadOnlyList<FsVoice>> Voices { get; }

	/// <summary>
	/// VoiceType 名一覧を取得します。
	/// </summary>
	public IReadOnlyReactiveProperty<IReadOnlyList<string>> VoiceNames { get; }

	/// <summary>
	/// テスト再生時のサンプルテキストを取得します。
	/// </summary>
	public ReactivePropertySlim<string> SampleText => _testPlay.SampleText;

	/// <summary>
	/// 自動探索のコマンドを取得します。
	/// </summary>
	public ReactiveCommand SearchDefault { get; }


	/// <summary>
	/// 手動探索のコマンドを取得します。
	/// </summary>
	public ReactiveCommand Search { get; }

	/// <summary>
	/// ユーザー辞書を表示するコマンドを取得します。
	/// </summary>
	public ReactiveCommand ShowDictionary { get; }

	/// <summary>
	/// ミュート辞書を表示するコマンドを取得します。
	/// </summary>
	public ReactiveCommand ShowMuteDictionary { get; }

	/// <summary>
	/// SAPI辞書を表示するコマンドを取得します。
	/// </summary>
	public ReactiveCommand ShowSapiDictionary { get; }

	/// <summary>
	/// テスト再生のコマンドを取得します。
	/// </summary>
	public ReactiveCommand TestPlay { get; }

	/// <summary>
	/// テスト再生のキャンセルのコマンドを取得します。
	/// </summary>
	public ReactiveCommand CancelTestPlay { get; }

	/// <summary>
	/// リセットのコマンドを取得します。
	/// </summary>
	public ReactiveCommand Reset { get; }

	/// <summary>
	/// 保存のコマンドを取得します。
	/// </summary>
	public ReactiveCommand Save { get; }

	/// <inheritdoc />
	public string Header { get; }

	/// <summary>
	/// Asks the user for a folder and points the synthesis system at it. The empty `InitDialog`
	/// leaves the folder dialog at its default settings.
	/// </summary>
	private void OnSearch()
	{
		static void InitDialog(Ookii.Dialogs.Wpf.VistaFolderBrowserDialog dialog)
		{

		}
		var directory = Cydevex.Extensions.WPF.Dialogs.WpfFileDialog.ShowSelectFolderDialog(InitDialog);
		// A null result means no folder was chosen, so the current setup stays unchanged.
		if (directory == null)
		{
			return;
		}

		this.SynthesizeSystem.Fix(directory);
	}

	/// <summary>
	/// Resets the engine options first and then the general settings. Both are always reset
	/// together.
	/// </summary>
	private void OnReset()
	{
		this.EngineOption.Reset();
		this.SettingOwner.Reset();
	}

	/// <summary>
	/// Saves both option sets, the engine options first, so one command persists the whole screen.
	/// </summary>
	private void OnSave()
	{
		this.EngineOption.Save();
		this.SettingOwner.Save();
	}
}
