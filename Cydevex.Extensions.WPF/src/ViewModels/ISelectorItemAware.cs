/*
 * Extends the header contract with a read-only integer Order.
 */
namespace Cydevex.Extensions.WPF.ViewModels;

public interface ISelectorItemAware : IHeaderItemAware
{
    public int Order { get; }
}
