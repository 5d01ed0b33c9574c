/*
 * Dialog view model that lists a document's rubies as selectable items, reports whether every item
 * is selected, offers one import command per dictionary, and toggles all selections with one
 * command. Ruby items, import commands and subscriptions are all added to _d, so disposing the
 * view model disposes them together. Each import command receives this same Rubies list, so the
 * selections made in this dialog decide what the import commands pick up when they run.
 */
using System.Reactive.Linq;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Documents.DataModel;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.JukeDoX.Dictionary;
using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.JukeDoX4.Documents.DocumentRuby;

[Disposable("_d")]
public sealed partial class DocumentRubyControlViewModel : BindableBase, IDialogAware
{
    public DocumentRubyControlViewModel(IDocumentData documentData, IDictionaryService dictionaryService)
    {
        Title = $"{documentData.Name.Value}のルビ";

        // Rubies is a snapshot taken at construction; rubies added to the document afterwards do
        // not appear in this dialog.
        Rubies = documentData.Rubies
            .Select(x => new RubyViewModel(x, dictionaryService)
                .AddTo(_d))
            .ToList()
            .AsReadOnly();

        // Recomputes whether all items are selected whenever any item's Selected emits; the seed
        // is computed directly. With no rubies, All returns true, so AllSelected starts true.
        this.AllSelected = Rubies.ObserveElement((RubyViewModel vm, IObserver<RubyViewModel> o) => vm.Selected.Select(_ => vm).Subscribe(o))
            .Select(_ => Rubies.All(x => x.Selected.Value))
            .ToReadOnlyReactivePropertySlim(Rubies.All(x => x.Selected.Value))
            .AddTo(_d);

        // One command per descriptor present when the dialog is built; the descriptor list is read
        // once and not observed for later changes.
        ImportCommands = dictionaryService.DictionaryDescriptors.Value
            .Select(x => new ImportCommandViewModel(dictionaryService, x, Rubies)
                .AddTo(_d))
            .ToList()
            .AsReadOnly();

        SelectAll = new ReactiveCommand()
            .WithSubscribe(() =>
            {
                // Acts as a toggle: only when every item is selected are all cleared; otherwise
                // all are selected. For example, with 2 of 3 selected, all 3 become selected.
                if (Rubies.All(x => x.Selected.Value))
                {
                    foreach (RubyViewModel ruby in Rubies)
                    {
                        ruby.Selected.Value = false;
                    }
                }
                else
                {
                    foreach (RubyViewModel ruby in Rubies)
                    {
                        ruby.Selected.Value = true;
                    }
                }
            }, d => d.AddTo(_d))
            .AddTo(_d);
    }

    public IReadOnlyList<RubyViewModel> Rubies { get; }
    public ReadOnlyReactivePropertySlim<bool> AllSelected { get; }
    public IReadOnlyList<ImportCommandViewModel> ImportCommands { get; }
    public ReactiveCommand SelectAll { get; }

    public string Title { get; }

    public event Action<IDialogResult>? RequestClose;

    /// <summary>
    /// Closing is never blocked.
    /// </summary>
    public bool CanCloseDialog()
    {
        return true;
    }

    public void OnDialogClosed()
    {
    }

    public void OnDialogOpened(IDialogParameters parameters)
    {
    }

    private void OnRequestClose(IDialogResult obj)
    {
        RequestClose?.Invoke(obj);
    }
}
