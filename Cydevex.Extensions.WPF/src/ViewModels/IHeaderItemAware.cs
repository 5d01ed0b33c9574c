/*
 * Requires implementing items to expose a read-only string Header.
 */
namespace Cydevex.Extensions.WPF.ViewModels;

public interface IHeaderItemAware
{
    public string Header { get; }
}
