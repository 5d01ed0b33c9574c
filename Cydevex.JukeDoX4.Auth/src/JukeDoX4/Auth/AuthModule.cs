/*
 * Wires licence authentication into a Prism application. RegisterTypes registers the option owner,
 * ID stores, dialogs, the online, offline and combined authenticators, and typed HTTP clients.
 * OnInitialized adds the authentication pages to the settings view tree.
 * InitializeAfterShowMainWindow loads the online and offline authenticators. When the startup
 * message is enabled and nothing is selected yet, it asks the user whether to authenticate.
 * Finalize writes the ID store, every cached provider and the authenticator back out.
 */
using CommunityToolkit.Diagnostics;
using Microsoft.Extensions.DependencyInjection;
using Ookii.Dialogs.Wpf;
using Prism.Ioc;
using Prism.Modularity;
using Cydevex.Extensions.Authentication;
using Cydevex.Extensions.Diagnostics;
using Cydevex.Extensions.Interaction;
using Cydevex.Extensions.Modularity;
using Cydevex.Extensions.Windows;
using Cydevex.Extensions.Windows.Management;
using Cydevex.Extensions.WPF.Ioc;
using Cydevex.Extensions.WPF.Prism.Ioc;
using Cydevex.Extensions.WPF.Prism.Initializing;
using Cydevex.JukeDoX;
using Cydevex.JukeDoX.Auth;
using Cydevex.JukeDoX4.Authentication;
using Cydevex.JukeDoX4.Authentication.HTTP;
using Cydevex.JukeDoX4.Authentication.Offline;
using Cydevex.JukeDoX4.Authentication.Online;
using Cydevex.JukeDoX4.Authentication.Types;
using Cydevex.JukeDoX4.Auth.Online;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Cydevex.JukeDoX4.Auth;

/// <summary>
/// 認証プラグイン
/// </summary>
public sealed class AuthModule : IModule, IStaticModule, IInitializer, IFinalizer
{
    /// <inheritdoc/>
    public ModuleDescription ModuleDescription { get; } = ModuleDescription.Create<AuthModule>("認証プラグイン");

    /// <inheritdoc/>
    public bool CanFinalize(IContainerProvider containerProvider) => true;

    /// <inheritdoc/>
    public void Finalize(IContainerProvider containerProvider)
    {
        // This save sits outside any try block, so an exception here propagates and skips every
        // save below it.
        containerProvider.Resolve<AuthIdStore>().Save();

        // Each failure is swallowed so that one failing provider does not stop the others, or the
        // authenticator, from saving.
        foreach (var cachedAuthDataProvider in containerProvider.Resolve<IEnumerable<ICachedAuthenticationDataProvider>>())
        {
            try
            {
                cachedAuthDataProvider.Save();
            }
            catch (Exception) { }
        }

        try
        {
            // The authenticator is saved last, and its errors are ignored as well.
            containerProvider.Resolve<Authenticator>().Save();
        }
        catch (Exception) { }
    }

    /// <inheritdoc/>
    public void InitializeBeforeShowMainWindow(IContainerProvider containerProvider)
    { }

    /// <inheritdoc/>
    public void InitializeAfterShowMainWindow(IContainerProvider containerProvider)
    {
        var authenticator = containerProvider.Resolve<Authenticator>();
        var onlineAuthenticator = containerProvider.Resolve<OnlineAuthenticator>();
        var offlineAuthenticator = containerProvider.Resolve<OfflineAuthenticator>();
        var settingManager = containerProvider.Resolve<AuthenticationOptionOwner>();
        var userAuthDialog = containerProvider.Resolve<IUserAuthDialog>();
        // Guard throws if any resolve returned null, before any loading happens.
        Guard.IsNotNull(authenticator);
        Guard.IsNotNull(onlineAuthenticator);
        Guard.IsNotNull(offlineAuthenticator);
        Guard.IsNotNull(settingManager);
        Guard.IsNotNull(userAuthDialog);
        // Loading runs before the early returns below, so cached results are loaded even when no
        // prompt appears.
        onlineAuthenticator.Load();
        offlineAuthenticator.Load();

        // There is no prompt when the user turned off the startup message, or when the
        // authenticator already has a selected result.
        if (!settingManager.CurrentValue.ShowAuthMessageOnStartup) return;
        if (authenticator.Selected.Value != null) return;

        // For example, picking the second button yields (false, true): the flag is turned off and
        // saved, and no authentication dialog opens.
        var (execute, oneMore) = ShowInformation();
        if (oneMore)
        {
            settingManager.ShowAuthMessageOnStartup = false;
            settingManager.Save();
        }
        if (execute)
        {
            // The key matches the online activation page name registered in OnInitialized.
            userAuthDialog.ShowUserAuthDialog("OnlineActivation");
        }
    }

    /// <summary>
    /// Maps the clicked button to (exec, oneMore) by comparing the returned button with the created
    /// instances. The third button, or closing the dialog, yields (false, false), and exec and
    /// oneMore are never both true.
    /// </summary>
    static (bool exec, bool oneMore) ShowInformation()
    {
        var page = new TaskDialog
        {
            WindowTitle = "JukeDoX4ユーザー認証",
            MainIcon = TaskDialogIcon.Warning,
            MainInstruction = "ユーザー認証が実行されていません",
            Content = "ユーザー認証が実行されていません。現在、機能が制限されています。",
            ButtonStyle = TaskDialogButtonStyle.CommandLinks
        };
        var buttonExec = new TaskDialogButton("ユーザー認証を実行する。");
        var buttonOneMore = new TaskDialogButton("いまはユーザ認証を実行しない。\r\nこのメッセージは以後表示しない。");
        var buttonClose = new TaskDialogButton("いまはユーザ認証を実行しない。");
        page.Buttons.Add(buttonExec);
        page.Buttons.Add(buttonOneMore);
        page.Buttons.Add(buttonClose);

        var result = page.ShowDialog();
        if (result == buttonExec)
            return (true, false);
        if (result == buttonOneMore)
            return (false, true);
        return (false, false);
    }

    /// <inheritdoc/>
    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
        // Options are bound to JSON storage through AuthenticationOptionOwner, which the startup
        // prompt and the HTTP client setup later read.
        containerRegistry.RegisterJsonOption<AuthenticationOption, AuthenticationOptionOwner>();
        containerRegistry.RegisterSingleton<IHardwareIdProvider, HardwareIdProvider>();
        containerRegistry.RegisterSingleton<IMail, Mail>();
        containerRegistry.RegisterSingleton<ComputerIdStore>();
        containerRegistry.RegisterSingleton<AuthIdStore>();
        // This instance is captured once at registration, and a missing main assembly version
        // falls back to 0.0.
        containerRegistry.RegisterInstance(new AuthMiscInformation
        {
            Version = ApplicationInfo.MainAssemblyVersion ?? new Version(),
            Windows = Environment.OSVersion.VersionString,
            Host = Environment.MachineName,
            WindowsUser = Environment.UserName,
        });
        containerRegistry.RegisterSingleton<ISecurity, Security>();
        containerRegistry.RegisterSingleton<IAuthDialog, AuthDialog>();
        // Both authenticators are also registered under the provider interfaces, which is how
        // Finalize finds them through IEnumerable<ICachedAuthenticationDataProvider>.
        containerRegistry.RegisterSingletonEx<OnlineAuthenticator, OnlineAuthenticator, IAuthenticationDataProvider, ICachedAuthenticationDataProvider>();
        containerRegistry.RegisterSingletonEx<OfflineAuthenticator, OfflineAuthenticator, IAuthenticationDataProvider, ICachedAuthenticationDataProvider>();
        containerRegistry.RegisterSingletonEx<Authenticator, Authenticator, IProductGradeProvider<Grade>>();

        // Typed HTTP clients are registered through the service collection so each service
        // receives a managed HttpClient. AuthenticationOption.LicenseServer, when set, points the
        // licence requests at another server.
        containerRegistry.ServiceCollection(collection =>
        {
            collection.AddHttpClient<DongleHttpService>();
            collection.AddHttpClient<UserActionHttpService>((serviceProvider, client) =>
            {
                // Only a non-null LicenseServer changes BaseAddress. The string must be an
                // absolute URI, or the Uri constructor throws when the client is created.
                if (serviceProvider.GetRequiredService<AuthenticationOptionOwner>().CurrentValue.LicenseServer is { } server)
                    client.BaseAddress = new Uri(server);
            });
        });
    }

    /// <inheritdoc/>
    public void OnInitialized(IContainerProvider containerProvider)
    {
        // メニューの追加
        // ユーザー認証
        containerProvider.Resolve<ISettingViewRegistrator>()
            .Register(cp => new SettingViewDescriptor(
                "ユーザー認証",
                SettingViewGroup.None,
                0,
                "AuthenticationInfoControl",
                false,
                AlwaysTrueAvailability.Instance
                ));
        // コンピューター情報
        containerProvider.Resolve<ISettingViewRegistrator>()
            .Register(cp => new SettingViewDescriptor(
                "コンピューター情報",
                SettingViewGroup.None,
                1,
                "ComputerInfo",
                false,
                AlwaysTrueAvailability.Instance
                ));
        // オンラインユーザー確認
        containerProvider.Resolve<ISettingViewRegistrator>()
            .Register(cp => new SettingViewDescriptor(
                "オンラインユーザー認証", SettingViewGroup.None, 10, null, false, AlwaysTrueAvailability.Instance,
                [
                    new SettingViewDescriptor("オンライン認証実行", SettingViewGroup.None, 11, "OnlineActivation", false, AlwaysTrueAvailability.Instance),
                    new SettingViewDescriptor("認証結果", SettingViewGroup.None, 12, "OnlineCacheList", false, AlwaysTrueAvailability.Instance)
                ]
                ));
        // オフラインユーザー確認
        containerProvider.Resolve<ISettingViewRegistrator>()
            .Register(cp => new SettingViewDescriptor(
                "オフラインユーザー認証", SettingViewGroup.None, 20, null, false, AlwaysTrueAvailability.Instance,
                [
                    new SettingViewDescriptor("オフライン認証実行", SettingViewGroup.None, 21, "OfflineActivation", false, AlwaysTrueAvailability.Instance),
                    new SettingViewDescriptor("認証結果", SettingViewGroup.None, 22, "OfflineCacheList", false, AlwaysTrueAvailability.Instance),
                    new SettingViewDescriptor("オフライン認証の手順", SettingViewGroup.None, 23, "HowTo", false, AlwaysTrueAvailability.Instance)
                ]
                ));
    }
}
