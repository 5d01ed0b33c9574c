/*
 * Code-behind for a WPF UserControl that adds no logic of its own; its constructor only loads the
 * content defined in the matching XAML.
 */
using System.Windows.Controls;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Prism.Ioc;
using Prism.Services.Dialogs;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.WPF.Collection;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.WPF.ViewModels;
using Cydevex.JukeDoX4.Authentication.Offline;
using Cydevex.SourceGenerators.Disposable;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
namespace Cydevex.JukeDoX4.Auth.Offline;

/// <summary>
/// OfflineActivation.xaml の相互作用ロジック
/// </summary>
public partial class OfflineActivation : UserControl
{
    public OfflineActivation()
    {
        // InitializeComponent is generated from the XAML and must run before any named element of
        // the control is used.
        InitializeComponent();
    }
}
