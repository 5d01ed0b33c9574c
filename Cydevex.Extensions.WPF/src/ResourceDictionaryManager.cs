/*
 * Keeps the Application passed at construction in a read-only field for the instance's lifetime.
 */
using System.Windows;
using System.Windows.Markup;

namespace Cydevex.Extensions.WPF;

/// <summary>
/// リソース辞書接続マネージャー
/// </summary>
public class ResourceDictionaryManager
{
    private readonly Application _application;

    public ResourceDictionaryManager(Application application)
    {
        _application = application;
    }
}
