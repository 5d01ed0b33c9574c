/*
 * Checks a JSON settings file that holds several named sections. An OptionsOwner wraps one
 * section, exposes its members as notifying properties and as an observable, and saves through the
 * registry, while the other sections in the same file must survive. Each test works on a file in
 * its own temp folder and builds a new registry on that file to read back what an earlier registry
 * wrote. Broken, half-written and unserializable sections must fall back to defaults and leave the
 * rest of the file readable.
 */
using System.ComponentModel;
using System.Text.Json;
using System.Text.Json.Nodes;
using Cydevex.Extensions.Options;
using Cydevex.SourceGenerators.Options;

namespace JukeDoX4.Tests.Extensions;

public sealed record SampleSetting
{
    /// <summary>
    /// The default of 50 is what the tests expect after a fresh start and after a section that
    /// fails to load.
    /// </summary>
    public int Volume { get; init; } = 50;
}

public sealed record OtherSetting
{
    public int Value { get; init; }
}

public sealed class UnserializableSetting
{
    /// <summary>
    /// System.Text.Json cannot serialize a delegate, so saving this type fails and exercises the
    /// failure path.
    /// </summary>
    public Func<int> Factory { get; set; } = () => 1;
}

[RecordObservableMember(typeof(SampleSetting))]
public sealed partial class SampleSettingOwner : OptionsOwner<SampleSetting>
{
    /// <summary>
    /// options is optional; one test passes a camel-case policy so that the owner uses it for both
    /// saving and loading.
    /// </summary>
    public SampleSettingOwner(JsonSettingRegistry registry, JsonSerializerOptions? options = null) : base(registry, options) { }
}

public sealed class SettingsTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("jukedox4-ext-").FullName;

    private string SettingFile => Path.Combine(_dir, "setting.json");

    private JsonSettingRegistry NewRegistry() => new(SettingFile, new JsonSerializerOptions());

    public void Dispose() => Directory.Delete(_dir, true);

    [Fact]
    public void A_change_notifies_through_the_property_and_is_loaded_back_by_a_new_owner()
    {
        var registry = NewRegistry();
        // Another section is written first, so that the reload can show that the owner's save kept
        // it.
        registry.Save("OtherSetting", new OtherSetting { Value = 7 });
        var owner = new SampleSettingOwner(registry);
        var changed = new List<string?>();
        ((INotifyPropertyChanged)owner).PropertyChanged += (_, e) => changed.Add(e.PropertyName);

        // The generated Volume property raises PropertyChanged with its own name and replaces
        // CurrentValue with the changed record.
        owner.Volume = 80;
        owner.Save();

        Assert.Contains("Volume", changed);
        Assert.Equal(80, owner.CurrentValue.Volume);
        // A new registry on the same file has to read from disk rather than from anything the
        // first registry holds.
        var reloaded = NewRegistry();
        Assert.Equal(80, new SampleSettingOwner(reloaded).Volume);
        Assert.Equal(7, reloaded.Load<OtherSetting>("OtherSetting").Value);
    }

    [Fact]
    public void Subscribers_get_the_current_value_once_then_each_change()
    {
        var owner = new SampleSettingOwner(NewRegistry());
        var values = new List<int>();
        // The subscription delivers the current value at once, so 50 arrives before the 60 set
        // below; disposing the handle ends the subscription.
        using var _ = owner.Subscribe(new Observer(x => values.Add(x.Volume)));

        owner.Volume = 60;

        Assert.Equal([50, 60], values);
    }

    [Fact]
    public void The_owner_loads_with_its_own_serializer_options()
    {
        // Under this policy Volume is written as "volume", which the default case-sensitive
        // options would not bind, so loading with the owner's options is what yields 90 instead of
        // 50.
        var camel = new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase };
        var owner = new SampleSettingOwner(NewRegistry(), camel) { Volume = 90 };
        owner.Save();

        Assert.Equal(90, new SampleSettingOwner(NewRegistry(), camel).Volume);
    }

    [Fact]
    public void A_broken_section_gives_defaults_and_leaves_the_others_intact()
    {
        // The SampleSetting section holds a string where an object is expected, while OtherSetting
        // is valid.
        File.WriteAllText(SettingFile, """{"OtherSetting":{"Value":7},"SampleSetting":"broken"}""");

        var owner = new SampleSettingOwner(NewRegistry());
        // Saving after the failed read rewrites only this section, with its defaults.
        owner.Save();

        Assert.Equal(50, owner.Volume);
        Assert.Equal(7, NewRegistry().Load<OtherSetting>("OtherSetting").Value);
    }

    [Fact]
    public void A_half_written_file_keeps_its_complete_sections()
    {
        // The file is cut off in the middle of a property name, so it is not valid JSON as a
        // whole, yet the complete OtherSetting section must still load.
        File.WriteAllText(SettingFile, """{"OtherSetting":{"Value":7},"SampleSetting":{"Volu""");
        var registry = NewRegistry();

        Assert.Equal(7, registry.Load<OtherSetting>("OtherSetting").Value);
        registry.Save("SampleSetting", new SampleSetting { Volume = 30 });

        // After the save, the whole file must parse and hold both the old section and the new one.
        var json = JsonNode.Parse(File.ReadAllText(SettingFile))!;
        Assert.Equal(7, (int)json["OtherSetting"]!["Value"]!);
        Assert.Equal(30, (int)json["SampleSetting"]!["Volume"]!);
    }

    [Fact]
    public async Task A_section_that_fails_to_serialize_does_not_break_the_file()
    {
        var registry = NewRegistry();
        registry.Save("OtherSetting", new OtherSetting { Value = 7 });

        // This save fails inside the serializer, and the file must stay parseable with the earlier
        // section intact.
        await registry.SaveAsync("Unserializable", new UnserializableSetting());

        Assert.NotNull(JsonNode.Parse(File.ReadAllText(SettingFile)));
        Assert.Equal(7, (await NewRegistry().LoadAsync<OtherSetting>("OtherSetting")).Value);
    }

    private sealed class Observer(Action<SampleSetting> onNext) : IObserver<SampleSetting>
    {
        public void OnNext(SampleSetting value) => onNext(value);
        /// <summary>
        /// Rethrowing makes any error pushed to the observer fail the test.
        /// </summary>
        public void OnError(Exception error) => throw error;
        public void OnCompleted() { }
    }
}
