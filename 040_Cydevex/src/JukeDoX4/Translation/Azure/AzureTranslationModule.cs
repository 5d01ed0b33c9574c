using Prism.Ioc;
using Prism.Modularity;
using Cydevex.Extensions.Modularity;
using Cydevex.Extensions.WPF.Prism.Initializing;
using Cydevex.JukeDoX;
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
		// Resolved only to create the translator before the main window shows; the instance is
		// discarded here.
		_ = containerProvider.Resolve<AzureTranslator>();

		// The store handle is released when this method returns, so it stays open only for the
		// initialization below.
		using var d_tds = containerProvider.Resolve<ITranslationDictionaryDataStoreProvider>().Open(true);

		d_tds.Current.Initialize();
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
	}
}
