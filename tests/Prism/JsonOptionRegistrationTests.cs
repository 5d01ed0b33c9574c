/*
 * Checks that RegisterJsonOption registers one owner object that is resolved as the concrete
 * owner, as IOptionsOwner<T> and as IOptionsMonitor<T>. It also checks that a value saved to the
 * JSON setting file is read back by a freshly built container.
 */
using Cydevex.Extensions.Options;
using Cydevex.Extensions.WPF.Prism.Ioc;
using Microsoft.Extensions.Options;
using Prism.DryIoc;
using Prism.Ioc;

namespace JukeDoX4.Tests.Prism;

public sealed class JsonOptionRegistrationTests
{
    public sealed class SampleSetting
    {
        public int Volume { get; set; } = 50;
    }

    public sealed class SampleSettingOwner(JsonSettingRegistry settingRegistry) : OptionsOwner<SampleSetting>(settingRegistry);

    [Fact]
    public void RegisterJsonOption_ResolvesOneOwnerUnderAllThreeTypes_AndASavedValueReachesTheNextStart()
    {
        // A unique file in the temp folder keeps tests from sharing settings. The finally block
        // deletes it even if an assertion fails.
        var file = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid():N}.json");
        try
        {
            var first = CreateContainer(file);
            var owner = first.Resolve<SampleSettingOwner>();
            Assert.Same(owner, first.Resolve<IOptionsOwner<SampleSetting>>());
            Assert.Same(owner, first.Resolve<IOptionsMonitor<SampleSetting>>());

            owner.CurrentValue = new SampleSetting { Volume = 80 };
            owner.Save();

            // A second container over the same file plays the next start. It sees the saved 80,
            // not the default 50.
            Assert.Equal(80, CreateContainer(file).Resolve<IOptionsMonitor<SampleSetting>>().CurrentValue.Volume);
        }
        finally
        {
            File.Delete(file);
        }
    }

    private static IContainerExtension CreateContainer(string settingFile)
    {
        var container = new DryIocContainerExtension();
        container.ConfigureJsonOption(settingFile);
        container.RegisterJsonOption<SampleSetting, SampleSettingOwner>();
        return container;
    }
}
