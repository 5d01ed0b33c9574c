/*
 * Connects the Azure voice feature to a Prism-based host. Before the main window appears, it makes
 * the container build SettingSync. Once the module is initialized, it gives the settings-view
 * registrar a factory that builds this module's tree of settings pages.
 */
using Cydevex.Extensions.Modularity;
using Cydevex.Extensions.WPF.Prism.Initializing;
using Cydevex.JukeDoX;
using Prism.Ioc;
using Prism.Modularity;
using System.Collections.Generic;

namespace Cydevex.JukeDoX4.Voices.Azure
{
    /// <summary>
    /// Azureクラウド音声モジュール
    /// </summary>
    public sealed partial class AzureVoiceModule : IModule, IStaticModule, IInitializer
    {
        public void InitializeBeforeShowMainWindow(IContainerProvider containerProvider)
        {
            // The resolved instance is thrown away; the call exists only so the container
            // constructs it before the main window is shown.
            _ = containerProvider.Resolve<SettingSync>();
        }

        public void InitializeAfterShowMainWindow(IContainerProvider containerProvider)
        {
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
            // A method group is passed, so the descriptor tree is built only when the registrar
            // invokes it with a container provider.
            containerProvider.Resolve<ISettingViewRegistrator>().Register(CreateSettingViewDescriptor);
        }

        public ModuleDescription ModuleDescription { get; } = ModuleDescription.Create<AzureVoiceModule>("Azure音声合成プラグイン");

        private static SettingViewDescriptor CreateSettingViewDescriptor(IContainerProvider containerProvider)
        {
            // Builds a parent with no view name and two child views. The first child shares the
            // parent's order value 1110 and the second uses 1111. AzureFunctionLock is resolved
            // separately for each of the three descriptors.
            return new SettingViewDescriptor("Azureクラウド音声設定", SettingViewGroup.Voice, 1110, null, false,
                containerProvider.Resolve<AzureFunctionLock>(),
                new List<SettingViewDescriptor>
                {
                    new SettingViewDescriptor("Azure音声設定", SettingViewGroup.Voice, 1110, "AzureVoiceControl", true,
                        containerProvider.Resolve<AzureFunctionLock>(), null),
                    new SettingViewDescriptor("Azure音声クラウド接続設定", SettingViewGroup.Voice, 1111, "AzureVoiceAccessSetting", false,
                        containerProvider.Resolve<AzureFunctionLock>(), null),
                });
        }
    }
}
