/*
 * Registers the Azure voice plugin. The grade-based function lock and the Azure voice services go
 * into the Microsoft service collection through the Prism registry. After that come the
 * SettingSync singleton and two views, registered as object under their class names so that they
 * can be resolved by name.
 */
using Microsoft.Extensions.DependencyInjection;
using Prism.Ioc;
using Cydevex.Extensions.Ioc;
using Cydevex.Extensions.WPF.Prism.Ioc;
using Cydevex.JukeDoX4.Voices.Azure.Setting;
using Cydevex.Voices.Azure;

namespace Cydevex.JukeDoX4.Voices.Azure
{
    public sealed partial class AzureVoiceModule
    {
        /// <summary>
        /// The grade-based lock is added before AddAzureVoice, which then keeps it instead of its
        /// always-locked default.
        /// </summary>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.ServiceCollection(services =>
            {
                services.AddSingletonMany<AzureFunctionLock, IAzureFunctionLock>();
                services.AddAzureVoice();
            });
            containerRegistry.RegisterSingleton<SettingSync>();

            // 画面
            containerRegistry.Register(typeof(object), typeof(AzureVoiceControl), nameof(AzureVoiceControl));
            containerRegistry.Register(typeof(object), typeof(AzureVoiceAccessSetting), nameof(AzureVoiceAccessSetting));
        }
    }
}
