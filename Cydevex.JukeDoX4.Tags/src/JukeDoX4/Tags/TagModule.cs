/*
 * A Prism module that puts the tag services and the tag input view model into the container as
 * singletons, and attaches the TagInput view to the "Tag" region. The module instance registers
 * itself as IStaticModule and as IInitializer, so both lookups return this same object.
 */
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using Reactive.Bindings;
using Cydevex.Extensions.Modularity;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.WPF;
using Cydevex.Extensions.WPF.Ioc;
using Cydevex.Extensions.WPF.Prism.Initializing;
using Cydevex.Voices.Playback;

namespace Cydevex.JukeDoX4.Tags;

/// <summary>
/// タグ情報の提供サービスと、タグ情報の設定機能を提供するモジュールを表します。このクラスは継承できません。
/// </summary>
public sealed class TagModule : IModule, IStaticModule, IInitializer {
	/// <inheritdoc/>
	public ModuleDescription ModuleDescription { get; } = ModuleDescription.Create<TagModule>("タグプラグイン");
	/// <inheritdoc/>
	public void InitializeBeforeShowMainWindow(IContainerProvider containerProvider) {
		// GUIコントロールの関連付け
		containerProvider.Resolve<RegionManager>()
			.RegisterViewWithRegion<TagInput>("Tag");
		return;
	}

	/// <inheritdoc/>
	public void InitializeAfterShowMainWindow(IContainerProvider containerProvider) {
		return;
	}




	/// <inheritdoc/>
	public void RegisterTypes(IContainerRegistry containerRegistry) {
		// ModuleOption属性付きメンバーへのリダイレクとを登録
		containerRegistry.RegisterInstance<IStaticModule>(this);

		// 初期化処理
		containerRegistry.RegisterInstance<IInitializer>(this);

		// As a singleton, one TagFunctionLock is shared, so its grade subscription exists once and
		// every consumer sees the same Available and IgnoreTag values.
		containerRegistry.RegisterSingleton<ITagFunctionLock, TagFunctionLock>();

		containerRegistry.RegisterSingletonEx<TagRegistry, TagRegistry, ITagRegistry>();
		containerRegistry.RegisterSingletonEx<TagInputService, ITagInputPublisher, ITagInputSubscriber>();

		containerRegistry.RegisterSingleton<ReadingTokenizer>();

		// GUIコントロールのビューモデル
		containerRegistry.RegisterSingleton<TagInputViewModel>();
		return;
	}

	/// <inheritdoc/>
	public void OnInitialized(IContainerProvider containerProvider) {
		return;
	}
}
