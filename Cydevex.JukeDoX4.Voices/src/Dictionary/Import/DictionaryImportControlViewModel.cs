/*
 * Backs the dictionary import dialog opened through Prism's dialog service. Each incoming import
 * entry is wrapped in a view model. The user marks entries as selected and applies one action to
 * them in bulk, then closes the dialog with Import or Cancel. Actions are written onto each item's
 * ImportEntry, not onto the wrapper. The three command subscriptions are registered in _d.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Runtime.Serialization;
using Prism.Services.Dialogs;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.Voices.Dictionary.Import;

namespace Cydevex.JukeDoX4.Voices.Dictionary.Import;

/// <summary>
/// 辞書インポートで項目ごとの処理を選ぶダイアログのViewModel
/// </summary>
[Disposable("_d")]
public sealed partial class DictionaryImportControlViewModel : IDialogAware, IDisposable
{
    /// <summary>
    /// Holds the subscriptions of SetAction, Import and Cancel.
    /// </summary>
    [IgnoreDataMember]
    private readonly CompositeDisposable _d = new();

    public DictionaryImportControlViewModel(IReadOnlyList<IImportEntry> entries)
    {
        // The entries are wrapped once, into a fixed array, so no entry can be added or removed
        // while the dialog is open.
        Items = entries.Select(x => new ImportEntryViewModel(x)).ToArray();

        // 選択した項目のうち、その処理を選べる項目だけを変更する
        SetAction = new ReactiveCommand<ImportAction>()
            .WithSubscribe(action =>
            {
                foreach (var item in Items.Where(x => x.Selected && x.ImportEntry.AvailableActions.Contains(action)))
                {
                    // When no item is selected, nothing changes.
                    item.ImportEntry.ImportAction = action;
                }
            })
            .AddTo(_d);
        // Import and Cancel leave the entries untouched and differ only in the ButtonResult passed
        // to RequestClose; with no handler attached, neither does anything.
        Import = new ReactiveCommand()
            .WithSubscribe(() => RequestClose?.Invoke(new DialogResult(ButtonResult.OK)))
            .AddTo(_d);
        Cancel = new ReactiveCommand()
            .WithSubscribe(() => RequestClose?.Invoke(new DialogResult(ButtonResult.Cancel)))
            .AddTo(_d);
    }

    public string Title { get; } = "辞書のインポート";

    public IReadOnlyList<ImportEntryViewModel> Items { get; }

    /// <summary>
    /// Every enum value is offered, including ones that a given entry does not allow; SetAction
    /// filters per entry.
    /// </summary>
    public ImportAction[] Actions { get; } = Enum.GetValues<ImportAction>();

    public ReactiveCommand<ImportAction> SetAction { get; }

    public ReactiveCommand Import { get; }

    public ReactiveCommand Cancel { get; }

    public event Action<IDialogResult>? RequestClose;

    /// <summary>
    /// Closing is never refused, so the window can also be closed without either command running.
    /// </summary>
    public bool CanCloseDialog() => true;

    public void OnDialogClosed()
    {
    }

    public void OnDialogOpened(IDialogParameters parameters)
    {
    }
}
