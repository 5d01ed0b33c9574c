/*
 * Builds SSML speak documents for Azure synthesis with LINQ to XML. The static overload wraps one
 * text segment in a single voice and prosody element. The instance overload resolves voices
 * through AzureVoiceSystem and walks a sequence of text chunks. It opens a new voice and prosody
 * pair whenever a chunk's setting diff differs from the previous chunk's, so consecutive chunks
 * with equal diffs share one element. The resulting string is logged at debug level before it is
 * returned.
 */
using System.Runtime.Serialization;
using System.Xml.Linq;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using ZLogger;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.Azure.Setting;
using Cydevex.Voices.Azure.Voice;
// ReSharper disable InconsistentNaming

namespace Cydevex.Voices.Azure.Synthesize;

[Logging("StaticLogger", "_logger")]
public class SsmlBuilder
{
    [IgnoreDataMember]
    private static readonly ILogger StaticLogger = LogManager.CreateLogger("SsmlBuilder");

    [IgnoreDataMember]
    private readonly ILogger<SsmlBuilder> _logger = LogManager.CreateLogger<SsmlBuilder>();

    /// <summary>
    /// SSML elements use the W3C synthesis namespace, xml:id and xml:lang use the built-in xml
    /// namespace, and the speak and prosody attributes are unqualified.
    /// </summary>
    private static readonly XNamespace SsmlNs = XNamespace.Get("http://www.w3.org/2001/10/synthesis");
    private static readonly XName Speak = SsmlNs.GetName("speak");
    private static readonly XName Id = XNamespace.Xml.GetName("id");
    private static readonly XName XLang = XNamespace.Xml.GetName("lang");
    private static readonly XName P = SsmlNs.GetName("p");
    private static readonly XName S = SsmlNs.GetName("s");
    private static readonly XName Lang = SsmlNs.GetName("lang");
    private static readonly XName Voice = SsmlNs.GetName("voice");
    private static readonly XName Prosody = SsmlNs.GetName("prosody");
    private static readonly XName Version = XNamespace.None.GetName("version");
    private static readonly XName Pitch = XNamespace.None.GetName("pitch");
    private static readonly XName Rate = XNamespace.None.GetName("rate");
    private static readonly XName Volume = XNamespace.None.GetName("volume");

    private readonly AzureVoiceSystem _voiceSystem;

    public SsmlBuilder(AzureVoiceSystem voiceSystem)
    {
        _voiceSystem = voiceSystem;
    }

    /// <summary>
    /// Takes the locale and short name from the voice value and only rate and volume from the
    /// options; options.VoiceName is not consulted.
    /// </summary>
    public static string GetSsml(StringSegment src, AzureVoiceValue voiceValue, AzureVoiceOption options)
    {
        var doc = new XDocument();

        //root
        var speak = GetRoot(voiceValue.Locale);
        doc.Add(speak);

        //voice
        var voice = GetVoice(voiceValue.ShortName);
        speak.Add(voice);

        //prosody
        var prosody = GetDefaultProsody(options.Rate, options.Volume);
        voice.Add(prosody);

        prosody.Add(src.Value);

        return doc.ToString();
    }

    public string GetSsml(
        IEnumerable<AzureSynthesizeSource> src,
        AzureVoiceOption initialOptions)
    {
        // プロファイル音声グループの既定値
        var azureVoice = _voiceSystem.GetVoice(initialOptions.VoiceName) ?? _voiceSystem.AzureVoices.Value.First();

        var doc = new XDocument();

        //root
        var speak = GetRoot(azureVoice.AzureVoiceValue.Locale);
        doc.Add(speak);

        //voice
        var voice = GetVoice(azureVoice.AzureVoiceValue.ShortName);
        speak.Add(voice);

        //prosody
        var prosody = GetDefaultProsody(initialOptions.Rate, initialOptions.Volume);
        voice.Add(prosody);

        // Text is appended here, and the target moves only when a new voice element is opened.
        var lastElement = prosody;

        var options = initialOptions;
        // Starts as null so the first chunk always applies its diff, because a record's
        // Equals(null) is false.
        AzureVoiceOptionDiff? lastSetting = null;
        foreach (var value in src)
        {
            //音声設定差分が同じものは同じ voice にセットする
            if (!value.Setting.Equals(lastSetting))
            {
                // Diffs accumulate, each applying to the options left by earlier ones. For
                // example, a Volume 50 diff followed by a VoiceName-only diff keeps volume 50.
                options = value.Setting.Apply(options);

                var v = _voiceSystem.GetVoice(options.VoiceName);
                // If the merged name resolves to no voice, no element is opened. The text then
                // joins the previous prosody, so the merged rate and volume do not show up for
                // that chunk.
                if (v is not null)
                {
                    voice = GetVoice(v.AzureVoiceValue.ShortName);
                    speak.Add(voice);

                    prosody = GetDefaultProsody(options.Rate, options.Volume);
                    voice.Add(prosody);
                    lastElement = prosody;
                }
            }

            // Added as a text node, so markup characters in the chunk are escaped rather than read
            // as SSML.
            lastElement.Add(value.Text.Value);
            //最終設定音声
            lastSetting = value.Setting;
        }

        var ret = doc.ToString();

        // The null-conditional call skips building the payload when OnDebug returns null.
        StaticLogger.OnDebug()?.ZLogDebugWithPayload((ret, CallerInfo.Here()), "SSML生成");

        return ret;
    }

    private static XElement GetRoot(string language)
    {
        var speak = new XElement(Speak);
        speak.SetAttributeValue(Version, "1.0");
        // A plain xmlns attribute makes the SSML namespace the default on output, so child
        // elements are written without a prefix.
        speak.SetAttributeValue("xmlns", SsmlNs);
        speak.SetAttributeValue(XLang, language);
        return speak;
    }

    private static XElement GetP(string language)
    {
        var p = new XElement(P);
        p.SetAttributeValue(XLang, language);
        return p;
    }

    private static XElement GetLang(string language)
    {
        var lang = new XElement(Lang);
        lang.SetAttributeValue(XLang, language);
        return lang;
    }

    /// <summary>
    /// Pitch is fixed to "default", rate is the helper's SSML text for the enum, and volume is
    /// written as the integer's text.
    /// </summary>
    private static XElement GetDefaultProsody(SsmlRate rate, int volume)
    {
        var prosody = new XElement(Prosody);
        prosody.SetAttributeValue(Pitch, "default");
        prosody.SetAttributeValue(Rate, SsmlRateHelper.GetSsmlValue(rate));
        prosody.SetAttributeValue(Volume, volume);
        return prosody;
    }

    private static XElement GetVoice(string name)
    {
        var voice = new XElement(Voice);
        voice.SetAttributeValue("name", name);
        return voice;
    }
}
