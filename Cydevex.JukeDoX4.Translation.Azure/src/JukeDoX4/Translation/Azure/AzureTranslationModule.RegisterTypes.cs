/*
 * Registers the Azure translation plugin in four groups: the core translator and its settings, the
 * translation dictionary with its Dapper-backed store, the tag and token handler used while
 * reading aloud, and the text and table editor translation services. After these come three views,
 * registered as object under their class names, the Prism form for resolving navigation targets by
 * name. All of the services are singletons, while the views are registered with plain Register, so
 * a new one is created on each resolve.
 */
using Prism.Ioc;
using Cydevex.Extensions.Options;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.WPF.Ioc;
using Cydevex.Extensions.WPF.Prism.Ioc;
using Cydevex.JukeDoX.Dictionary;
using Cydevex.JukeDoX.Translation;
using Cydevex.JukeDoX4.Translation.Azure.Dictionary;
using Cydevex.JukeDoX4.Translation.Azure.Editor;
using Cydevex.JukeDoX4.Translation.Azure.Playback;
using Cydevex.JukeDoX4.Translation.Azure.Sample;
using Cydevex.JukeDoX4.Translation.Azure.Setting;
using Cydevex.Translators;
using Cydevex.Translators.Azure;
using Cydevex.Translators.Azure.Dictionary;
using Cydevex.Translators.Azure.Dictionary.Dapper;
using Cydevex.Translators.Azure.Language;
using Cydevex.Translators.Azure.Profiles;
using Cydevex.Translators.Azure.Settings;
using Cydevex.Translators.Azure.Translation;
using Cydevex.Translators.Dictionary;
using Cydevex.Translators.Tags;
using Cydevex.Voices.TokenHandlers;

namespace Cydevex.JukeDoX4.Translation.Azure;

public sealed partial class AzureTranslationModule
{
	/// <summary>
	/// 型を登録する。翻訳機能のロックは製品グレードに従う。
	/// </summary>
	/// <param name="containerRegistry">コンテナレジストリ。</param>
	public void RegisterTypes(IContainerRegistry containerRegistry)
	{
		containerRegistry.RegisterSingletonEx<AzureTranslationFunctionLock, AzureTranslationFunctionLock, IAzureTranslationFunctionLock>();
		containerRegistry.RegisterJsonOption<AzureTranslatorSetting, AzureTranslatorSettingOwner>();
		// Built by hand because the save options need the setting registry plus the key
		// nameof(AzureTranslatorCloudProfiles), a string the container cannot supply on its own.
		containerRegistry.RegisterSingleton<AzureTranslatorCloudProfilesSaveOptions>(cp => new AzureTranslatorCloudProfilesSaveOptions(cp.Resolve<JsonSettingRegistry>(), nameof(AzureTranslatorCloudProfiles)));
		containerRegistry.RegisterSingleton<AzureTranslatorCloudProfiles>();
		containerRegistry.RegisterSingleton<TranslationTextProcessor>();
		containerRegistry.RegisterSingletonEx<AzureTranslator, AzureTranslator, ITranslator>();
		containerRegistry.RegisterSingletonEx<AzureTranslationLanguage, AzureTranslationLanguage, ITranslationLanguage>();

		// 翻訳辞書
		containerRegistry.RegisterSingletonEx<AzureTranslationDataStoreCache, AzureTranslationDataStoreCache, ITranslationDataStoreEventHandler>();
		containerRegistry.RegisterSingleton<ITranslationDbConnectionProvider, TranslationDbConnectionProvider>();
		containerRegistry.RegisterSingletonEx<TranslationDapperTableConfigurator, ITranslationDapperTableConfigurator>();
		containerRegistry.RegisterSingleton<ITranslationDictionaryDataStoreProvider, TranslationDapperDataStoreProvider>();
		containerRegistry.RegisterSingleton<AzureTranslationFileDialog>();
		containerRegistry.RegisterSingletonEx<AzureTranslationDictionary, AzureTranslationDictionary, IDictionaryDescriptor>();

		// 読み上げ中の翻訳
		containerRegistry.RegisterSingleton<ITranslateTargetProvider, TranslateTargetProvider>();
		// TranslateTag depends on ITranslateTargetProvider, registered just above, and on the
		// translation function lock registered at the top of this method.
		containerRegistry.RegisterSingletonEx<TranslateTag, ITag>();
		containerRegistry.RegisterSingletonEx<TranslateTokenHandler, ITokenHandler>();

		// 編集中の翻訳
		containerRegistry.RegisterSingleton<ITextEditorTranslationService, TextEditorTranslationService>();
		containerRegistry.RegisterSingleton<ITableEditorTranslationService, TableEditorTranslationService>();

		// 画面
		containerRegistry.Register(typeof(object), typeof(TranslateDictionaryControl), nameof(TranslateDictionaryControl));
		containerRegistry.Register(typeof(object), typeof(TranslateControl), nameof(TranslateControl));
		containerRegistry.Register(typeof(object), typeof(NewLegacyProfile), nameof(NewLegacyProfile));
	}
}
