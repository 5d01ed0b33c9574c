using Prism.Ioc;
using Prism.Modularity;
using Cydevex.Extensions.Modularity;
using Cydevex.Extensions.WPF.Prism.Initializing;
using Cydevex.JukeDoX4.Edit.TextEditor.Chapter;

namespace Cydevex.JukeDoX4.Edit.TextEditor;

public sealed class TextEditModule : IModule, IStaticModule, IInitializer
{
    public ModuleDescription ModuleDescription { get; } = ModuleDescription.Create<TextEditModule>("テキスト編集プラグイン");

    public void InitializeBeforeShowMainWindow(IContainerProvider containerProvider)
    {
        // Resolving here creates the chapter selector before the main window appears. The returned
        // instance is not kept here.
        containerProvider.Resolve<ChapterSelector>();
    }

    /// <summary>
    /// Empty on purpose; the selector only needs creating before the window shows.
    /// </summary>
    public void InitializeAfterShowMainWindow(IContainerProvider containerProvider)
    {
    }

    public void OnInitialized(IContainerProvider containerProvider)
    {
    }
}
