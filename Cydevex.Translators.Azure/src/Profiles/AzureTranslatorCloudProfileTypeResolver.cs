/*
 * Extends the default System.Text.Json contract resolver so that values declared as
 * IAzureTranslatorCloudProfile are written and read polymorphically. Every requested type first
 * gets its normal contract from the base resolver. Only the interface's own contract then gets a
 * "$type" discriminator, which maps "normal", "sdk" and "managed" to the three concrete profile
 * classes.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace Cydevex.Translators.Azure.Profiles;

/// <summary>
/// Azureクラウド翻訳機のプロファイル抽象クラスJSON多相化対応型リゾルバ
/// </summary>
public class AzureTranslatorCloudProfileTypeResolver : DefaultJsonTypeInfoResolver
{
    /// <inheritdoc/>
    public override JsonTypeInfo GetTypeInfo(Type type, JsonSerializerOptions options)
    {
        var res = base.GetTypeInfo(type, options);

        var baseType = typeof(IAzureTranslatorCloudProfile);
        // The match is on the exact type, so a concrete profile class that is requested directly
        // gets no "$type". Serializing an implementation that is not listed below fails instead of
        // falling back to the base contract.
        if (res.Type == baseType)
        {
            // IAzureTranslatorCloudProfileに多相化設定し、派生型を定義
            res.PolymorphismOptions = new JsonPolymorphismOptions
            {
                TypeDiscriminatorPropertyName = "$type",
                IgnoreUnrecognizedTypeDiscriminators = true,
                UnknownDerivedTypeHandling = JsonUnknownDerivedTypeHandling.FailSerialization,
                DerivedTypes =
                {
                    new JsonDerivedType(typeof(Profiles.Normal.NormalAzureTranslatorCloudProfile), "normal"),
                    new JsonDerivedType(typeof(Profiles.SdkKey.SdkKeyAzureTranslatorCloudProfile), "sdk"),
                    new JsonDerivedType(typeof(Profiles.Managed.ManagedAzureTranslatorCloudProfile), "managed"),
                }
            };
        }

        return res;
    }
}
