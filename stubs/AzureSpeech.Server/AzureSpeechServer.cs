// Stands in for the Azure Speech service: the issueToken call of the token service, the voices
// list and the SSML synthesis calls of the text to speech REST API, and the managed-info call that
// hands out a token and the two endpoints, served by HttpListener on 127.0.0.1.
// Synthesis computes its audio from the SSML: every character of a text run is 80 ms of a tone
// (pitch by voice, loudness by prosody volume), divided by the prosody rate.
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

namespace AzureSpeech.Server;

public sealed class AzureSpeechServer : IDisposable
{
    /// <summary>
    /// The voices the stand-in speaks: short name, display name, local name, gender, locale.
    /// </summary>
    private static readonly (string ShortName, string DisplayName, string LocalName, string Gender, string Locale)[] Voices =
    [
        ("en-US-JennyNeural", "Jenny", "Jenny", "Female", "en-US"),
        ("ja-JP-KeitaNeural", "Keita", "圭太", "Male", "ja-JP"),
        ("ja-JP-NanamiNeural", "Nanami", "七海", "Female", "ja-JP"),
    ];

    private static readonly XNamespace Ssml = "http://www.w3.org/2001/10/synthesis";

    private readonly string _subscriptionKey;
    private readonly HttpListener _listener = new();
    /// <summary>
    /// Tokens are never removed, so each stays valid while the server runs, whereas tokens from the
    /// service expire after ten minutes.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte> _tokens = new();

    /// <summary>
    /// Port 0 picks a free port. The managed-info call accepts the subscription key as user key.
    /// </summary>
    public AzureSpeechServer(string subscriptionKey, int port = 0)
    {
        _subscriptionKey = subscriptionKey;
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }

        BaseAddress = $"http://127.0.0.1:{port}/";
        _listener.Prefixes.Add(BaseAddress);
    }

    public string BaseAddress { get; }

    public string AccessTokenEndPoint => BaseAddress + "sts/v1.0/issueToken";

    public string ListVoicesEndPoint => BaseAddress + "cognitiveservices/voices/list";

    public string SynthesizeEndPoint => BaseAddress + "cognitiveservices/v1";

    public string ManagedEndPoint => BaseAddress + "managed";

    /// <summary>
    /// Number of synthesis requests answered with audio.
    /// </summary>
    public int SynthesisCount => _synthesisCount;

    private int _synthesisCount;

    public void Start()
    {
        _listener.Start();
        _ = Task.Run(ListenAsync);
    }

    public void Dispose() => _listener.Close();

    private async Task ListenAsync()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await _listener.GetContextAsync();
            }
            catch (Exception) when (!_listener.IsListening)
            {
                return;
            }

            _ = Task.Run(() => HandleAsync(context));
        }
    }

    private async Task HandleAsync(HttpListenerContext context)
    {
        var request = context.Request;
        var response = context.Response;
        try
        {
            var body = await new StreamReader(request.InputStream, Encoding.UTF8).ReadToEndAsync();
            var (status, contentType, bytes) = request.Url!.AbsolutePath switch
            {
                "/sts/v1.0/issueToken" when request.HttpMethod == "POST" => IssueToken(request),
                "/cognitiveservices/voices/list" when request.HttpMethod == "GET" => ListVoices(request),
                "/cognitiveservices/v1" when request.HttpMethod == "POST" => Synthesize(request, body),
                "/managed" when request.HttpMethod == "POST" => GetManagedInfo(body),
                _ => Error(404, "The requested resource was not found."),
            };
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = bytes.Length;
            await response.OutputStream.WriteAsync(bytes);
        }
        finally
        {
            response.Close();
        }
    }

    private (int, string, byte[]) IssueToken(HttpListenerRequest request)
    {
        if (request.Headers["Ocp-Apim-Subscription-Key"] != _subscriptionKey)
        {
            return Error(401, "Access denied due to invalid subscription key.");
        }

        return (200, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(NewToken()));
    }

    private string NewToken()
    {
        // A random Base64 string here, where the service issues a JWT.
        var token = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
        _tokens[token] = 0;
        return token;
    }

    private (int, string, byte[]) ListVoices(HttpListenerRequest request)
    {
        if (!IsAuthorized(request))
        {
            return Error(401, "The request is not authorized because credentials are missing or invalid.");
        }

        var list = new JsonArray();
        // Three voices with only these fields, while the service lists far more voices, with
        // further fields such as Status and LocaleName.
        foreach (var (shortName, displayName, localName, gender, locale) in Voices)
        {
            list.Add(new JsonObject
            {
                ["Name"] = $"Microsoft Server Speech Text to Speech Voice ({locale}, {shortName[(locale.Length + 1)..]})",
                ["DisplayName"] = displayName,
                ["LocalName"] = localName,
                ["ShortName"] = shortName,
                ["Gender"] = gender,
                ["Locale"] = locale,
                ["SampleRateHertz"] = "24000",
                ["VoiceType"] = "Neural",
            });
        }

        return (200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(list.ToJsonString()));
    }

    private (int, string, byte[]) Synthesize(HttpListenerRequest request, string body)
    {
        if (!IsAuthorized(request))
        {
            return Error(401, "The request is not authorized because credentials are missing or invalid.");
        }

        // Only 16-bit mono PCM is produced: riff-*khz-16bit-mono-pcm as a wav file,
        // raw-*khz-16bit-mono-pcm without a header.
        var format = Regex.Match(request.Headers["X-Microsoft-OutputFormat"] ?? "", @"^(riff|raw)-(\d+)khz-16bit-mono-pcm$");
        // Formats named in hertz, such as riff-22050hz-16bit-mono-pcm, fail this match, though the
        // service offers them.
        if (!format.Success)
        {
            return Error(400, "The output format is not supported by this server.");
        }

        XDocument document;
        try
        {
            document = XDocument.Parse(body);
        }
        catch (XmlException)
        {
            return Error(400, "The SSML body is not valid XML.");
        }

        if (document.Root?.Name != Ssml + "speak")
        {
            return Error(400, "The SSML body has no speak element.");
        }

        // Any whole number of kHz is taken, so raw-7khz-16bit-mono-pcm gives 7000 Hz, while the
        // service accepts only its listed rates.
        var sampleRate = int.Parse(format.Groups[2].Value) * 1000;
        var samples = new List<short>();
        foreach (var voice in document.Root.Elements(Ssml + "voice"))
        {
            var index = Array.FindIndex(Voices, x => x.ShortName == (string?)voice.Attribute("name"));
            if (index < 0)
            {
                return Error(400, $"The voice '{(string?)voice.Attribute("name")}' is not available.");
            }

            foreach (var text in voice.DescendantNodes().OfType<XText>())
            {
                var prosody = text.Ancestors(Ssml + "prosody").FirstOrDefault();
                var seconds = 0.08 * text.Value.Count(c => !char.IsWhiteSpace(c)) / Rate((string?)prosody?.Attribute("rate"));
                // Only a plain integer counts here; SSML volumes such as loud or +20% give full
                // volume.
                var volume = int.TryParse((string?)prosody?.Attribute("volume"), out var v) ? v / 100d : 1d;
                var frequency = 220d * (index + 1);
                var count = (int)(seconds * sampleRate);
                for (var i = 0; i < count; i++)
                {
                    samples.Add((short)(Math.Sin(2 * Math.PI * frequency * i / sampleRate) * volume * 8000));
                }
            }
        }

        Interlocked.Increment(ref _synthesisCount);
        var data = new byte[samples.Count * 2];
        Buffer.BlockCopy(samples.ToArray(), 0, data, 0, data.Length);
        return format.Groups[1].Value == "riff"
            ? (200, "audio/x-wav", [.. WaveHeader(sampleRate, data.Length), .. data])
            : (200, "audio/basic", data);
    }

    /// <summary>
    /// Only these names change the rate; numeric or percent rates allowed in SSML, such as 1.5 or
    /// +50%, count as 1.0 here.
    /// </summary>
    private static double Rate(string? rate) => rate switch
    {
        "x-slow" => 0.5,
        "slow" => 0.75,
        "fast" => 1.5,
        "x-fast" => 2.0,
        _ => 1.0,
    };

    private static byte[] WaveHeader(int sampleRate, int dataLength)
    {
        using var stream = new MemoryStream();
        using var writer = new BinaryWriter(stream);
        writer.Write("RIFF"u8);
        writer.Write(36 + dataLength);
        writer.Write("WAVEfmt "u8);
        writer.Write(16);
        writer.Write((short)1);
        writer.Write((short)1);
        writer.Write(sampleRate);
        writer.Write(sampleRate * 2);
        writer.Write((short)2);
        writer.Write((short)16);
        writer.Write("data"u8);
        writer.Write(dataLength);
        writer.Flush();
        return stream.ToArray();
    }

    /// <summary>
    /// Body: {"UserKey": "..."} (names matched without case); answers a fresh token and the endpoints of this server.
    /// </summary>
    private (int, string, byte[]) GetManagedInfo(string body)
    {
        string? userKey;
        try
        {
            userKey = JsonNode.Parse(body, new JsonNodeOptions { PropertyNameCaseInsensitive = true })?["UserKey"]?.GetValue<string>();
        }
        catch (JsonException)
        {
            userKey = null;
        }

        if (userKey != _subscriptionKey)
        {
            return Error(401, "Access denied due to invalid user key.");
        }

        var info = new JsonObject
        {
            ["AccessToken"] = NewToken(),
            ["ListVoicesEndPoint"] = ListVoicesEndPoint,
            ["SynthesizeEndPoint"] = SynthesizeEndPoint,
        };
        return (200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(info.ToJsonString()));
    }

    /// <summary>
    /// Only a Bearer token issued by this server passes, while the service also accepts the
    /// Ocp-Apim-Subscription-Key header on these calls.
    /// </summary>
    private bool IsAuthorized(HttpListenerRequest request)
    {
        var authorization = request.Headers["Authorization"];
        return authorization is not null && authorization.StartsWith("Bearer ") && _tokens.ContainsKey(authorization["Bearer ".Length..]);
    }

    private static (int, string, byte[]) Error(int status, string message)
        => (status, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(new JsonObject { ["error"] = new JsonObject { ["code"] = status, ["message"] = message } }.ToJsonString()));
}
