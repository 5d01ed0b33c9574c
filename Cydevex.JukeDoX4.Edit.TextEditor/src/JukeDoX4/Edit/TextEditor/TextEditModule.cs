/*
 * Prism module that wires the text editor plugin into the application. `RegisterTypes` puts the
 * setting option and shared editor services into the container. `OnInitialized` adds the settings
 * page. `InitializeBeforeShowMainWindow` resolves `ChapterSelector` so its singleton exists before
 * the main window is shown, while the after-show hook does nothing.
 */
using Prism.Ioc;
using Prism.Modularity;
using Cydevex.Documents.Editor;
using Cydevex.Extensions.Modularity;
using Cydevex.JukeDoX;
using Cydevex.Extensions.WPF.Ioc;
using Cydevex.Extensions.WPF.Prism.Initializing;
using Cydevex.Extensions.WPF.Prism.Ioc;
using Cydevex.Extensions.WPF.TextEditor.Highlight;
using Cydevex.Extensions.WPF.TextEditor.Position;
using Cydevex.JukeDoX4.Edit.TextEditor.Chapter;
using Cydevex.JukeDoX4.Edit.TextEditor.Highlight;
using Cydevex.JukeDoX4.Edit.TextEditor.Setting;

namespace Cydevex.JukeDoX4.Edit.TextEditor;

public sealed class TextEditModule : IModule, IStaticModule, IInitializer
{
    public ModuleDescription ModuleDescription { get; } = ModuleDescription.Create<TextEditModule>("テキスト編集プラグイン");

    public void InitializeBeforeShowMainWindow(IContainerProvider containerProvider)
    {
        // The result is discarded; the call only forces the singleton to be created at this point.
        containerProvider.Resolve<ChapterSelector>();
    }

    public void InitializeAfterShowMainWindow(IContainerProvider containerProvider)
    {
    }

    /// <summary>
    /// The chapter selector and the highlight and position relays are single instances, so the
    /// editor, the chapter list and the playback service all share them.
    /// </summary>
    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
        // Registers `TextEditSetting` as a JSON option held by `TextEditSettingOwner`, which the
        // settings view model receives.
        containerRegistry.RegisterJsonOption<TextEditSetting, TextEditSettingOwner>();
        containerRegistry.RegisterSingleton<TextEditorHighlight>();
        containerRegistry.RegisterSingleton<TextEditorPosition>();
        // `ChapterSelector` is registered in one call together with `ITextDocumentContext`.
        containerRegistry.RegisterSingletonEx<ChapterSelector, ChapterSelector, ITextDocumentContext>();
        containerRegistry.RegisterSingleton<HighlightingDefinitionProvider>();
    }

    public void OnInitialized(IContainerProvider containerProvider)
    {
        // 設定画面
        containerProvider.Resolve<ISettingViewRegistrator>()
            .Register(cp => new SettingViewDescriptor("テキスト編集設定", SettingViewGroup.None, 111, "TextEditSettingControl", false, AlwaysTrueAvailability.Instance));
    }
}
