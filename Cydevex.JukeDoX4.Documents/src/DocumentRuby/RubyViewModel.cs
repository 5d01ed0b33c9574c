/*
 * One row of the ruby list. It holds the ruby, a selection flag and one RubyImportCommandViewModel
 * for each registered dictionary, so a single reading can be sent to any dictionary. Both the flag
 * and every command are added to _d. Disposing the row therefore disposes all of them together.
 */
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Documents.DataModel.Ruby;
using Cydevex.JukeDoX.Dictionary;
using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.JukeDoX4.Documents.DocumentRuby;

/// <summary>
/// ルビ一覧の1行を表します。辞書ごとの登録コマンドを持ちます。
/// </summary>
[Disposable("_d")]
public sealed partial class RubyViewModel : IDisposable
{
    public RubyViewModel(IRuby ruby, IDictionaryService dictionaryService)
    {
        Ruby = ruby;
        Selected = new ReactivePropertySlim<bool>().AddTo(_d);
        // One command per dictionary, from the descriptor list as it stands at construction.
        ImportCommands = dictionaryService.DictionaryDescriptors.Value
            .Select(x => new RubyImportCommandViewModel(dictionaryService, x, ruby).AddTo(_d))
            .ToList()
            .AsReadOnly();
    }

    public IRuby Ruby { get; }

    public ReactivePropertySlim<bool> Selected { get; }

    public IReadOnlyList<RubyImportCommandViewModel> ImportCommands { get; }
}
