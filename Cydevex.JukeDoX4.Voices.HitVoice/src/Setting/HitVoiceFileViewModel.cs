/*
 * Exposes two parallel view models, one per engine version, that show a HitVoice engine's file
 * settings through one shared interface. Each constructor turns three sources into read-only
 * reactive properties: the engine config owner, the function lock's voice mode and the synthesize
 * engine's status. As a result, the DLL path, voice folder, their validity and the status follow
 * those sources. Three commands act on them: SearchDefault and Search replace the config owner's
 * CurrentValue with the result of a file search, and Refresh asks the engine to reload. Every
 * derived property and command is collected in _d so they can be released together.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.Logging;

using Ookii.Dialogs.Wpf;

using Reactive.Bindings;
using Reactive.Bindings.Extensions;

using Cydevex.Extensions;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.WPF.Dialogs;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.HitVoice;
using Cydevex.Voices.HitVoice.Settings;
using Cydevex.Voices.HitVoice.V3;
using Cydevex.Voices.HitVoice.V4;

using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using System.Windows.Input;

namespace Cydevex.JukeDoX4.Voices.HitVoice.Setting
{
	/// <summary>
	/// Lets the settings view bind the V3 and V4 view models in the same way.
	/// </summary>
	public interface IHitVoiceFileViewModel
	{
		string Name { get; }

		IReadOnlyReactiveProperty<bool> Enabled { get; }
		IReadOnlyReactiveProperty<string> DllFile { get; }
		IReadOnlyReactiveProperty<string> VoiceDirectory { get; }
		IReadOnlyReactiveProperty<bool> IsValidDll { get; }
		IReadOnlyReactiveProperty<bool> IsValidVoiceDir { get; }
		IReadOnlyReactiveProperty<string> Status { get; }
		ReactiveCommand SearchDefault { get; }
		ReactiveCommand Search { get; }
		ReactiveCommand Refresh { get; }
	}

	[Logging("StaticLogger", nameof(_logger))]
	[Disposable("_d")]
	public sealed partial class HitVoiceV3FileViewModel
		: ObservableObject, IHitVoiceFileViewModel
	{
		/// <summary>
		/// IgnoreDataMember keeps the logger and the disposable bag out of data-contract
		/// serialization.
		/// </summary>
		[IgnoreDataMember]
		private readonly ILogger<HitVoiceV3FileViewModel> _logger
			= LogManager.CreateLogger<HitVoiceV3FileViewModel>();

		[IgnoreDataMember]
		private readonly CompositeDisposable _d = new();

		public string Name => "法人向け高品質日本語音声";

		public IReadOnlyReactiveProperty<bool> Enabled { get; }
		public IReadOnlyReactiveProperty<string> DllFile { get; }
		public IReadOnlyReactiveProperty<string> VoiceDirectory { get; }
		public IReadOnlyReactiveProperty<bool> IsValidDll { get; }
		public IReadOnlyReactiveProperty<bool> IsValidVoiceDir { get; }
		public IReadOnlyReactiveProperty<string> Status { get; }

		public ReactiveCommand SearchDefault { get; }
		public ReactiveCommand Search { get; }
		public ReactiveCommand Refresh { get; }

		public HitVoiceV3FileViewModel(
			HitVoiceV3EngineConfigOwner engineConfigOwner,
			IHitVoiceV3FunctionLock functionLock,
			IHitVoiceSynthesizeEngine synthesizeEngine)
		{
			// Enabled is true for any voice mode except None, and it holds false until VoiceMode
			// emits.
			Enabled = functionLock.VoiceMode
				.Select(x => x != HitVoiceV3UseMode.None)
				.ToReadOnlyReactivePropertySlim()
				.AddTo(_d);

			// The path is seeded from the owner's own V3DllPath, so it has a value before the
			// owner emits its first config.
			DllFile = engineConfigOwner
				.Select(x => x.V3DllPath.Path)
				.ToReadOnlyReactivePropertySlim(engineConfigOwner.V3DllPath.Path)
				.AddTo(_d);
			VoiceDirectory = engineConfigOwner
				.Select(x => x.V3VoicePath.Path)
				.ToReadOnlyReactivePropertySlim(engineConfigOwner.V3VoicePath.Path)
				.AddTo(_d);
			// Validity is recomputed each time the DLL path changes.
			IsValidDll = DllFile
				.Select(HitVoiceV3Files.IsValidDll)
				.ToReadOnlyReactivePropertySlim()
				.AddTo(_d);
			// Directory validity depends on the voice mode too. CombineLatest emits only after
			// both the directory and the mode have produced a value.
			IsValidVoiceDir = VoiceDirectory
				.CombineLatest(functionLock.VoiceMode, HitVoiceV3Files.IsValidDirectory)
				.ToReadOnlyReactivePropertySlim()
				.AddTo(_d);
			// Status starts as an empty string until the engine reports a V3 status.
			Status = synthesizeEngine.V3Status
				.Select(x => x.ToString())
				.ToReadOnlyReactivePropertySlim("")
				.AddTo(_d);

			// Replaces the whole config with what SearchFiles returns for the current config and
			// mode, without asking for a folder.
			SearchDefault = new ReactiveCommand().WithSubscribe(() => engineConfigOwner.CurrentValue =
				HitVoiceV3Files.SearchFiles(engineConfigOwner.CurrentValue, functionLock.VoiceMode.Value)
			).AddTo(_d);

			Search = new ReactiveCommand().WithSubscribe(() =>
			{
				// If the dialog returns null, no folder was chosen and the config is left
				// unchanged.
				string? dialog = WpfFileDialog.ShowSelectFolderDialog(static dialog =>
				{
				});
				if (dialog is null) return;

				try
				{
					// The wait cursor shows while the search runs. The finally block restores the
					// cursor even if SearchFiles throws.
					Mouse.OverrideCursor = Cursors.Wait;
					engineConfigOwner.CurrentValue = HitVoiceV3Files.SearchFiles(
						engineConfigOwner.CurrentValue, dialog, functionLock.VoiceMode.Value);
				}
				finally { Mouse.OverrideCursor = null; }
			}).AddTo(_d);

			// The config and voice mode are read when the command runs, not when it was created.
			Refresh = new ReactiveCommand().WithSubscribe(async () =>
				await synthesizeEngine.RefreshV3(
					engineConfigOwner.CurrentValue, functionLock.VoiceMode.Value, default)
			).AddTo(_d);
		}
	}

	[Logging("StaticLogger", nameof(_logger))]
	[Disposable("_d")]
	public sealed partial class HitVoiceV4FileViewModel
		: ObservableObject, IHitVoiceFileViewModel
	{
		/// <summary>
		/// Same as the V3 view model, but it uses the V4 config paths, the HitVoiceV4Files checks,
		/// V4Status and RefreshV4.
		/// </summary>
		[IgnoreDataMember]
		private readonly ILogger<HitVoiceV4FileViewModel> _logger
			= LogManager.CreateLogger<HitVoiceV4FileViewModel>();

		[IgnoreDataMember]
		private readonly CompositeDisposable _d = new();

		public string Name => "法人向け超高品質日本語音声";

		public IReadOnlyReactiveProperty<bool> Enabled { get; }
		public IReadOnlyReactiveProperty<string> DllFile { get; }
		public IReadOnlyReactiveProperty<string> VoiceDirectory { get; }
		public IReadOnlyReactiveProperty<bool> IsValidDll { get; }
		public IReadOnlyReactiveProperty<bool> IsValidVoiceDir { get; }
		public IReadOnlyReactiveProperty<string> Status { get; }

		public ReactiveCommand SearchDefault { get; }
		public ReactiveCommand Search { get; }
		public ReactiveCommand Refresh { get; }

		public HitVoiceV4FileViewModel(
			HitVoiceV4EngineConfigOwner engineConfigOwner,
			IHitVoiceV4FunctionLock functionLock,
			IHitVoiceSynthesizeEngine synthesizeEngine)
		{
			// As with V3, only the None mode disables the V4 voice.
			Enabled = functionLock.VoiceMode
				.Select(x => x != HitVoiceV4UseMode.None)
				.ToReadOnlyReactivePropertySlim()
				.AddTo(_d);

			DllFile = engineConfigOwner
				.Select(x => x.V4DllPath.Path)
				.ToReadOnlyReactivePropertySlim(engineConfigOwner.V4DllPath.Path)
				.AddTo(_d);
			VoiceDirectory = engineConfigOwner
				.Select(x => x.V4VoicePath.Path)
				.ToReadOnlyReactivePropertySlim(engineConfigOwner.V4VoicePath.Path)
				.AddTo(_d);
			IsValidDll = DllFile
				.Select(HitVoiceV4Files.IsValidDll)
				.ToReadOnlyReactivePropertySlim()
				.AddTo(_d);
			// Like V3, this waits for both the directory and the V4 voice mode before emitting.
			IsValidVoiceDir = VoiceDirectory
				.CombineLatest(functionLock.VoiceMode, HitVoiceV4Files.IsValidDirectory)
				.ToReadOnlyReactivePropertySlim()
				.AddTo(_d);
			Status = synthesizeEngine.V4Status
				.Select(x => x.ToString())
				.ToReadOnlyReactivePropertySlim("")
				.AddTo(_d);

			SearchDefault = new ReactiveCommand().WithSubscribe(() => engineConfigOwner.CurrentValue =
				HitVoiceV4Files.SearchFiles(engineConfigOwner.CurrentValue, functionLock.VoiceMode.Value)
			).AddTo(_d);

			Search = new ReactiveCommand().WithSubscribe(() =>
			{
				string? dialog = WpfFileDialog.ShowSelectFolderDialog(static dialog =>
				{
				});
				if (dialog is null) return;

				try
				{
					Mouse.OverrideCursor = Cursors.Wait;
					// The chosen folder and the current mode drive the V4 search, and its result
					// replaces the whole config.
					engineConfigOwner.CurrentValue = HitVoiceV4Files.SearchFiles(
						engineConfigOwner.CurrentValue, dialog, functionLock.VoiceMode.Value);
				}
				finally { Mouse.OverrideCursor = null; }
			}).AddTo(_d);

			Refresh = new ReactiveCommand().WithSubscribe(async () =>
				await synthesizeEngine.RefreshV4(
					engineConfigOwner.CurrentValue, functionLock.VoiceMode.Value, default)
			).AddTo(_d);
		}
	}
}
