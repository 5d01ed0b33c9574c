/*
 * Starts the WPF application. A second instance stops at once. Otherwise the app builds a DryIoc
 * container with shared services, lets every module register types, and applies the JSON settings.
 * It then runs the initializers before and after the shell window is shown. When the shell window
 * closes, every finalizer must agree before any Finalize runs, and OnExit releases the
 * single-instance guard.
 */
using System.ComponentModel;
using System.Windows;
using Cydevex.Extensions.Interaction;
using Cydevex.Extensions.Modularity;
using Cydevex.Extensions.MorphologicalAnalysis;
using Cydevex.Extensions.Windows;
using Cydevex.Extensions.Audio.Player;
using Cydevex.Extensions.Processing;
using Cydevex.Extensions.Windows.Audio.Player;
using Cydevex.Extensions.Windows.Audio.Ioc;
using Cydevex.Extensions.Windows.Ioc;
using Cydevex.Extensions.WPF.Prism.Dialogs;
using Cydevex.Extensions.WPF.Prism.Initializing;
using Cydevex.Extensions.WPF.Prism.Ioc;
using Cydevex.JukeDoX;
using Cydevex.JukeDoX.Auth;
using Cydevex.Voices.Sapi;
using Cydevex.Voices.WinRT;
using Prism.DryIoc;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace Cydevex.JukeDoX4;

/// <summary>
/// アプリケーションの開始を表します。コンテナーを作成し、モジュールを登録して、初期化と終了処理を呼び出します。
/// </summary>
public partial class App : Application
{
    /// <summary>
    /// Set before the running check, so OnExit disposes it in the instance that shuts down too.
    /// </summary>
    private SingleApp? _singleApp;
    private DryIocContainerExtension? _container;
    /// <summary>
    /// Create builds new module instances on each call, so this array holds the instances that the
    /// container and ViewFactory know.
    /// </summary>
    private IModule[] _modules = [];

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        // 多重起動の場合は既存のウィンドウを前面に出して終了する。
        _singleApp = new SingleApp("Cydevex.JukeDoX4");
        if (_singleApp.AlreadyRunning)
        {
            SingleApp.WakeupWindow();
            Shutdown();
            return;
        }

        // Stored in the field so OnShellClosing can resolve the finalizers later.
        var container = _container = new DryIocContainerExtension();
        // One RegionManager instance answers both service types.
        container.RegisterManySingleton<RegionManager>(typeof(IRegionManager), typeof(RegionManager));
        container.ServiceCollection(services =>
        {
            services.AddKuromoji();
            services.AddNAudio();
            services.AddPathExtractor();
            services.AddSapiVoice();
            services.AddWinRtVoice();
        });
        // ビューは命名規則で見つけたビューモデルをコンテナーから受け取る。
        ViewModelLocationProvider.SetDefaultViewModelFactory((_, type) => container.Resolve(type));
        // One DialogServiceEx instance serves both dialog interfaces, so both share its state.
        container.RegisterManySingleton<DialogServiceEx>(typeof(IDialogService), typeof(IDialogServiceEx));
        container.RegisterDialogWindow<DialogWindow>();
        // The same instance is seen by modules as ISettingViewRegistrator and by SettingWindow as
        // SettingViewRegistry, so pages registered by modules appear in that window.
        container.RegisterManySingleton<SettingViewRegistry>(typeof(SettingViewRegistry), typeof(ISettingViewRegistrator));
        container.RegisterSingleton<IUserAuthDialog, UserAuthDialog>();
        container.RegisterSingleton<ILockProcessService, LockProcessService>();
        container.RegisterSingleton<IShell, Shell>();
        container.RegisterSingleton<ISimplePlayer, SimplePlayer>();

        _modules = Modules.Create();
        // Registered before any module registers, with the module list it scans for view types.
        container.RegisterInstance(new ViewFactory(container, _modules));
        foreach (var module in _modules)
        {
            module.RegisterTypes(container);
            // A module that implements these interfaces takes part in the initialize and finalize
            // passes.
            RegisterModuleInstance<IStaticModule>(container, module);
            RegisterModuleInstance<IInitializer>(container, module);
            RegisterModuleInstance<IFinalizer>(container, module);
        }
        // AddJsonOption は ServiceCollection ごとに既定の設定レジストリを加えるため、最後に登録してこの設定を使わせる。
        container.ConfigureJsonOption("setting.json");
        // RegisterTypes has run for every module before any OnInitialized, so this step can
        // resolve types from any module.
        foreach (var module in _modules)
        {
            module.OnInitialized(container);
        }

        // Resolved once and reused, so the same initializer instances run before and after the
        // window is shown.
        var initializers = container.Resolve<IReadOnlyList<IInitializer>>();
        foreach (var initializer in initializers)
        {
            initializer.InitializeBeforeShowMainWindow(container);
        }

        // Resolved only after every InitializeBeforeShowMainWindow has run.
        var shell = container.Resolve<ShellWindow>();
        shell.Closing += OnShellClosing;
        // Assigned before Show; UserAuthDialog uses Application.Current.MainWindow as the owner of
        // its dialog.
        MainWindow = shell;
        shell.Show();

        foreach (var initializer in initializers)
        {
            initializer.InitializeAfterShowMainWindow(container);
        }
    }

    private static void RegisterModuleInstance<T>(IContainerRegistry container, IModule module) where T : class
    {
        // TagModule のように自身を登録するモジュールは二重に登録しない。
        if (module is T instance && !((IContainerProvider)container).Resolve<IReadOnlyList<T>>().Contains(instance))
        {
            container.RegisterInstance<T>(instance);
        }
    }

    private void OnShellClosing(object? sender, CancelEventArgs e)
    {
        if (_container is null) return;

        var finalizers = _container.Resolve<IReadOnlyList<IFinalizer>>();
        // ひとつでも終了できない場合は閉じる操作を取り消す。
        if (finalizers.Any(x => !x.CanFinalize(_container)))
        {
            e.Cancel = true;
            return;
        }
        // Reached only when every CanFinalize returned true; Any stops at the first false.
        foreach (var finalizer in finalizers)
        {
            finalizer.Finalize(_container);
        }
    }

    protected override void OnExit(ExitEventArgs e)
    {
        _singleApp?.Dispose();
        base.OnExit(e);
    }
}
