/*
 * Extends the default System.Text.Json contract resolver so that values declared as IEncodeProfile
 * serialize and deserialize polymorphically. A type discriminator string selects one of four
 * concrete profile records. Every other type keeps the contract the base resolver produces.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using NAudio.Wave;
using Cydevex.Extensions.Audio.Recording;
using Cydevex.Extensions.IO;

namespace Cydevex.Extensions.Windows.Audio.Recording;

public class CodecJsonTypeInfoResolver : DefaultJsonTypeInfoResolver
{
    public override JsonTypeInfo GetTypeInfo(Type type, JsonSerializerOptions options)
    {
        var jsonTypeInfo = base.GetTypeInfo(type, options);

        var interfaceType = typeof(IEncodeProfile);
        if (jsonTypeInfo.Type == interfaceType)
        {
            // Unrecognized discriminators in input are ignored rather than rejected. Serializing
            // an IEncodeProfile whose runtime type is not listed here fails.
            jsonTypeInfo.PolymorphismOptions = new JsonPolymorphismOptions
            {
                IgnoreUnrecognizedTypeDiscriminators = true,
                UnknownDerivedTypeHandling = JsonUnknownDerivedTypeHandling.FailSerialization,
                DerivedTypes =
                {
                    new JsonDerivedType(typeof(MediaFoundationAacEncodeProfile), "mf_aac"),
                    new JsonDerivedType(typeof(MediaFoundationMp3EncodeProfile), "mf_mp3"),
                    new JsonDerivedType(typeof(MediaFoundationWmaEncodeProfile), "mf_wma"),
                    new JsonDerivedType(typeof(WaveEncodeProfile), "wav"),
                },
            };
        }

        return jsonTypeInfo;
    }
}
