/*
 * Keeps a recording's save location in three linked observable properties: folder, file name and
 * full path. Changing the folder, the name, the codec or the AlwaysFixSavePath setting rebuilds
 * SaveFile through ToSavePath. Setting SaveFile directly splits it back into a folder and a name.
 * BusyNotifier stops each direction from triggering the other. OverWriting reports whether
 * SaveFile already exists on disk, and Save stores the chosen folder in the settings.
 */
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Reactive.Bindings.Notifiers;
using Cydevex.Documents.DataModel;
using Cydevex.Extensions;
using Cydevex.Extensions.Audio.Recording;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Location;
using Cydevex.Extensions.Text;
using Cydevex.JukeDoX4.Recording.Setting;
using Cydevex.SourceGenerators.Disposable;
using System;
using System.IO;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Cydevex.JukeDoX4.Recording.Options.File;

[Disposable("_d")]
public sealed partial class RecordingSaveFileOption : IDisposable
{
	private readonly RecordingSaveItem _saveItem;
	private readonly RecordingFormatOption _formatOption;
	private readonly RecordingSettingOwner _settingBindingProxy;
	private readonly global::Cydevex.Extensions.Interaction.IShell _shell;

	public ReactivePropertySlim<string> SaveFolder { get; }

	public ReactivePropertySlim<string> SaveFileName { get; }

	public ReactivePropertySlim<string> SaveFile { get; }

	public ReactivePropertySlim<bool> OpenExplorerOnFinite { get; }

	public ReadOnlyReactivePropertySlim<bool> OverWriting { get; }

	private BusyNotifier BusyNotifier { get; } = new BusyNotifier();

	public RecordingSaveFileOption(RecordingSaveItem saveItem, RecordingFormatOption formatOption, RecordingSettingOwner settingBindingProxy, global::Cydevex.Extensions.Interaction.IShell shell)
	{
		_saveItem = saveItem;
		_formatOption = formatOption;
		_settingBindingProxy = settingBindingProxy;
		_shell = shell;

		// When UseDefaultSaveFolder is set, the stored folder is used, or My Music if it is empty;
		// otherwise the source document's directory is used.
		string defaultFolder = _settingBindingProxy.UseDefaultSaveFolder
			? _settingBindingProxy.SaveFileFolder.ToString().DefaultWhenNullOrEmpty(new SpecialPath(Environment.SpecialFolder.MyMusic).Path)
			: (string)_saveItem.DocumentOrigin.FilePath.AsFilePath().Directory();

		string defaultFileName = _saveItem.DocumentOrigin.FileNameWithoutExtension;
		// The initial path is made unique if InitialFixSavePath or AlwaysFixSavePath is set; later
		// rebuilds check AlwaysFixSavePath only.
		string defaultSaveFile = ToSavePath(
			defaultFolder,
			defaultFileName,
			formatOption.SelectedCodec.Value,
			_settingBindingProxy.InitialFixSavePath || _settingBindingProxy.AlwaysFixSavePath
		);

		SaveFolder = new ReactivePropertySlim<string>(defaultFolder)
			.AddTo(_d);

		SaveFileName = new ReactivePropertySlim<string>(defaultFileName)
			.AddTo(_d);

		SaveFile = new ReactivePropertySlim<string>(defaultSaveFile)
			.AddTo(_d);

		OpenExplorerOnFinite = new ReactivePropertySlim<bool>(false)
			.AddTo(_d);

		// File.Exists runs once at construction to seed the value, then again for each new
		// SaveFile; the file system itself is not watched.
		OverWriting = SaveFile
			.Select(global::System.IO.File.Exists)
			.ToReadOnlyReactivePropertySlim(global::System.IO.File.Exists(SaveFile.Value), Reactive.Bindings.ReactivePropertyMode.DistinctUntilChanged | Reactive.Bindings.ReactivePropertyMode.RaiseLatestValueOnSubscribe)
			.AddTo(_d);

		SaveFolder.CombineLatest(
			SaveFileName,
			formatOption.SelectedCodec,
			_settingBindingProxy.ObserveProperty(x => x.AlwaysFixSavePath, true),
			ToSavePath)
			.Skip(1)
			.Subscribe(OnSaveFileChanging)
			.AddTo(_d);

		// This subscription also receives the current value, so folder and name are re-derived
		// from the initial path at once, for example when EnsureNotExists has renamed the file.
		SaveFile
			.Subscribe(OnSaveFileChanged)
			.AddTo(_d);
	}

	/// <summary>
	/// Any characters not valid in a file name become '-'. Each of the first two assignments
	/// rebuilds SaveFile, and the last line sets the final path explicitly.
	/// </summary>
	public void SelectFile(FilePath path)
	{
		SaveFolder.Value = (string)path.Directory();
		SaveFileName.Value = path.GetFileNameWithoutExtension().ReplaceFileNameInvalidChar('-');
		SaveFile.Value = ToSavePath(SaveFolder.Value, SaveFileName.Value, _formatOption.SelectedCodec.Value, _settingBindingProxy.AlwaysFixSavePath);
	}

	public void Save()
	{
		// The folder is stored and the settings saved only when the folder is non-empty.
		if (SaveFolder.Value is { Length: > 0 })
		{
			_settingBindingProxy.SaveFileFolder = (DirectoryPath)SaveFolder.Value;
			_settingBindingProxy.Save();
		}
	}

	public void ShowExplorer()
	{
		_shell.OpenFile((FilePath)SaveFile.Value);
	}

	public void UpdateSetting()
	{
	}

	/// <summary>
	/// For folder C:\Music, name song and a codec Extension of .wav, the result is
	/// C:\Music\song.wav; if ensureNotExist is true, EnsureNotExists may change it. A blank folder
	/// falls back to the document's directory, or to My Music.
	/// </summary>
	private string ToSavePath(string folder, string fileName, ICodec codec, bool ensureNotExist)
	{
		if (folder.IsNullOrWhiteSpace())
		{
			folder = _saveItem.DocumentOrigin.FilePath.AsFilePath().GetDirectoryName() ?? new SpecialPath(Environment.SpecialFolder.MyMusic).Path;
		}

		var path = Path.Combine(folder, fileName + codec.Extension).AsFilePath();
		if (ensureNotExist)
		{
			path = path.EnsureNotExists();
		}

		return path.GetWritePathOrThrow();
	}

	private void OnSaveFileChanging(string calc)
	{
		// Skips when the change came from the split in OnSaveFileChanged, so a path that was set
		// directly is not overwritten.
		if (BusyNotifier.IsBusy)
		{
			return;
		}

		using var _ = BusyNotifier.ProcessStart();
		this.SaveFile.Value = calc;
	}

	private void OnSaveFileChanged(string obj)
	{
		if (BusyNotifier.IsBusy)
		{
			return;
		}

		// While busy, the folder and name writes below set off a rebuild, and OnSaveFileChanging
		// ignores it.
		using var _ = BusyNotifier.ProcessStart();

		var calcFolder = Path.GetDirectoryName(obj);
		// If a part comes back null, such as the folder of a root path, the current value is kept.
		if (calcFolder != null)
		{
			SaveFolder.Value = calcFolder;
		}

		var calcFileName = Path.GetFileNameWithoutExtension(obj);
		if (calcFileName != null)
		{
			SaveFileName.Value = calcFileName;
		}
	}
}
