/*
 * Checks that ServiceProviderProxy over an empty DryIoc container returns null, without throwing,
 * for an unregistered service, through both GetService(Type) and the generic form.
 */
using Cydevex.Extensions.WPF.Prism.Ioc;
using Microsoft.Extensions.DependencyInjection;
using Prism.DryIoc;

namespace JukeDoX4.Tests.Prism;

public sealed class ServiceProviderProxyTests
{
    public interface IOptionalService;

    [Fact]
    public void GetService_OfAnUnregisteredService_GivesNull()
    {
        var proxy = new ServiceProviderProxy(new DryIocContainerExtension());

        Assert.Null(proxy.GetService(typeof(IOptionalService)));
        Assert.Null(proxy.GetService<IOptionalService>());
    }
}
