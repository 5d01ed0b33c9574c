using Cydevex.Extensions.Location;
using Cydevex.Extensions.Options;
using Cydevex.SourceGenerators.Options;
using System.Text.Json;

namespace Cydevex.Voices.Dictionary;

public sealed record VoiceDictionarySqLiteOption : IEquatable<VoiceDictionarySqLiteOption>
{
    /// <summary>
    /// Default location, a file in the local application folder, used when the setting gives no path.
    /// </summary>
    public SpecialPath SqLiteDatabaseFile { get; init; }
        = new(SpecialDirectory.UserLocalApplication, "dictionary.sqlite");
}

[RecordObservableMember(typeof(VoiceDictionarySqLiteOption), "CurrentValue", "Internal", false)]
public sealed partial class VoiceDictionarySqLiteOptionOwner : OptionsOwner<VoiceDictionarySqLiteOption>
{
    public VoiceDictionarySqLiteOptionOwner(JsonSettingRegistry settingRegistry) : base(settingRegistry)
    {
    }
}
