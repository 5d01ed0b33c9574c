/*
 * Collects the setting views that modules register: each factory is called at once with the
 * container provider given to the constructor, and the descriptor it returns is added to an
 * observable list that Descriptors exposes read-only.
 */
using System;
using System.Collections.ObjectModel;
using Prism.Ioc;

namespace Cydevex.JukeDoX;

/// <summary>
/// 設定画面の登録先を表します。
/// </summary>
public interface ISettingViewRegistrator
{
    /// <summary>
    /// 設定画面の記述子を作成する関数を登録します。
    /// </summary>
    void Register(params Func<IContainerProvider, SettingViewDescriptor>[] descriptorFactories);
}

/// <summary>
/// モジュールが登録した設定画面の一覧を表します。設定ウィンドウはこの一覧を表示します。
/// </summary>
public sealed class SettingViewRegistry : ISettingViewRegistrator
{
    private readonly IContainerProvider _containerProvider;
    private readonly ObservableCollection<SettingViewDescriptor> _descriptors = new();

    public SettingViewRegistry(IContainerProvider containerProvider)
    {
        _containerProvider = containerProvider;
        // Descriptors wraps the same list, so descriptors added later appear in it and raise its
        // change notifications.
        Descriptors = new ReadOnlyObservableCollection<SettingViewDescriptor>(_descriptors);
    }

    /// <summary>
    /// 登録された設定画面の記述子を取得します。
    /// </summary>
    public ReadOnlyObservableCollection<SettingViewDescriptor> Descriptors { get; }

    /// <inheritdoc/>
    public void Register(params Func<IContainerProvider, SettingViewDescriptor>[] descriptorFactories)
    {
        // Factories run in argument order, so descriptors keep that order, and a factory passed
        // twice adds two descriptors.
        foreach (var descriptorFactory in descriptorFactories)
        {
            _descriptors.Add(descriptorFactory(_containerProvider));
        }
    }
}
