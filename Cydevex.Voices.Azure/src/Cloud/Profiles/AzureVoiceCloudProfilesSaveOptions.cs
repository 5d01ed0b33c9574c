/*
 * Holds a JSON setting registry, a key and the serializer options that go with them. The
 * two-argument constructor supplies shared default options: indented output, trailing commas
 * accepted, relaxed escaping and enums written as names. Those defaults use a resolver that makes
 * the profile interface polymorphic. A value declared as that interface is written with a "$type"
 * discriminator of "normal" or "managed", so it can be read back as its concrete type.
 */
using Cydevex.Extensions.Options;
using System;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace Cydevex.Voices.Azure.Cloud.Profiles;

public sealed class AzureVoiceCloudProfilesSaveOptions
{
    public AzureVoiceCloudProfilesSaveOptions(JsonSettingRegistry jsonSettingRegistry, string key, JsonSerializerOptions jsonSerializerOptions)
    {
        JsonSettingRegistry = jsonSettingRegistry;
        Key = key;
        JsonSerializerOptions = jsonSerializerOptions;
    }
    /// <summary>
    /// Every instance built with this constructor shares the same default options object.
    /// </summary>
    public AzureVoiceCloudProfilesSaveOptions(JsonSettingRegistry jsonSettingRegistry, string key)
        : this(jsonSettingRegistry, key, DefaultJsonSerializerOptions)
    {
    }

    public JsonSettingRegistry JsonSettingRegistry { get; }
    public string Key { get; }
    public JsonSerializerOptions JsonSerializerOptions { get; }

    private static readonly JsonSerializerOptions DefaultJsonSerializerOptions = new()
    {
        WriteIndented = true,
        AllowTrailingCommas = true,
        IncludeFields = false,
        DefaultIgnoreCondition = JsonIgnoreCondition.Never,
        IgnoreReadOnlyProperties = true,
        IgnoreReadOnlyFields = true,
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        Converters =
        {
            new JsonStringEnumConverter()
        },
        TypeInfoResolver = new AzureVoiceCloudProfileTypeResolver()
    };
}

public class AzureVoiceCloudProfileTypeResolver : DefaultJsonTypeInfoResolver
{
    public override JsonTypeInfo GetTypeInfo(Type type, JsonSerializerOptions options)
    {
        var typeInfo = base.GetTypeInfo(type, options);

        var baseType = typeof(IAzureVoiceCloudProfile);
        // Only the interface gets a discriminator; concrete profile types requested directly
        // serialize without "$type".
        if (typeInfo.Type == baseType)
        {
            typeInfo.PolymorphismOptions = new JsonPolymorphismOptions
            {
                TypeDiscriminatorPropertyName = "$type",
                IgnoreUnrecognizedTypeDiscriminators = true,
                UnknownDerivedTypeHandling = JsonUnknownDerivedTypeHandling.FailSerialization,
                DerivedTypes =
                {
                    new JsonDerivedType(typeof(AzureVoiceCloudProfile), "normal"),
                    new JsonDerivedType(typeof(Managed.ManagedAzureVoiceCloudProfile), "managed")
                }
            };
        }

        return typeInfo;
    }
}
