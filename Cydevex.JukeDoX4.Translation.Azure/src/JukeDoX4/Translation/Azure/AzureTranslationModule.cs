/*
 * Prism module for the Azure translation plugin. Before the main window is shown, it resolves the
 * AzureTranslator and initializes the translation dictionary data store. After startup it
 * registers an Azure AI translation settings view with one child view for the legacy connection.
 * Each view gets an AzureTranslationFunctionLock, which decides whether the view can be used.
 */
using Prism.Ioc;
using Prism.Modularity;
using Cydevex.Extensions.Modularity;
using Cydevex.Extensions.WPF.Prism.Initializing;
using Cydevex.JukeDoX;
using Cydevex.JukeDoX4.Translation.Azure.Sample;
using Cydevex.JukeDoX4.Translation.Azure.Setting;
using Cydevex.Translators.Azure.Translation;
using Cydevex.Translators.Dictionary;

namespace Cydevex.JukeDoX4.Translation.Azure;

#nullable enable

/// <summary>
/// Azure翻訳モジュール。
/// </summary>
public sealed partial class AzureTranslationModule : IModule, IStaticModule, IInitializer
{
	/// <summary>
	/// モジュールの説明を取得する。
	/// </summary>
	public ModuleDescription ModuleDescription { get; } = ModuleDescription.Create<AzureTranslationModule>("Azure翻訳プラグイン");

	/// <summary>
	/// メインウィンドウを表示する前に初期化する。
	/// </summary>
	/// <param name="containerProvider">コンテナプロバイダー。</param>
	public void InitializeBeforeShowMainWindow(IContainerProvider containerProvider)
	{
		// The resolved instance is thrown away. The line is there only for the effect of resolving
		// it from the container at startup.
		_ = containerProvider.Resolve<AzureTranslator>();

		// The using declaration disposes the opened context when the method returns, which is
		// after Initialize below has run.
		using var dataStoreContext = containerProvider.Resolve<ITranslationDictionaryDataStoreProvider>().Open(true);

		// Initialize runs on the context's Current store. This must happen after Open, and within
		// the before-show hook, so it is done before the main window appears.
		dataStoreContext.Current.Initialize();
	}

	/// <summary>
	/// メインウィンドウを表示した後に初期化する。
	/// </summary>
	/// <param name="containerProvider">コンテナプロバイダー。</param>
	public void InitializeAfterShowMainWindow(IContainerProvider containerProvider)
	{
	}

	/// <summary>
	/// 初期化後の処理。
	/// </summary>
	/// <param name="containerProvider">コンテナプロバイダー。</param>
	public void OnInitialized(IContainerProvider containerProvider)
	{
		// 設定画面。翻訳機能のロックが利用可否を決める
		containerProvider.Resolve<ISettingViewRegistrator>()
			.Register(cp => new SettingViewDescriptor("AzureAI翻訳", SettingViewGroup.None, 1200, nameof(TranslateControl), false,
				cp.Resolve<AzureTranslationFunctionLock>(),
				[
					new SettingViewDescriptor("旧式接続", SettingViewGroup.None, 1201, nameof(NewLegacyProfile), false, cp.Resolve<AzureTranslationFunctionLock>())
				]));
	}
}
