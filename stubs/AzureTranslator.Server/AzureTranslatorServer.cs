// Stands in for the Azure Translator service: the issueToken call of the token service and the
// languages and translate calls of Translator API 3.0, served by HttpListener on 127.0.0.1.
// A translation marks every text run with its target language, "[en]こんにちは", and puts the
// forced translation of an mstrans:dictionary element in its place, as the service does.
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace TranslatorStandIn;

public sealed class AzureTranslatorServer : IDisposable
{
    /// <summary>
    /// The languages the stand-in translates to and from: code, English name, native name.
    /// </summary>
    private static readonly (string Code, string Name, string NativeName)[] Languages =
    [
        ("de", "German", "Deutsch"),
        ("en", "English", "English"),
        ("fr", "French", "Français"),
        ("ja", "Japanese", "日本語"),
        ("ko", "Korean", "한국어"),
        ("zh-Hans", "Chinese Simplified", "中文 (简体)"),
    ];

    private readonly string _subscriptionKey;
    private readonly HttpListener _listener = new();
    private readonly ConcurrentDictionary<string, byte> _tokens = new();

    /// <summary>
    /// Port 0 picks a free port.
    /// </summary>
    public AzureTranslatorServer(string subscriptionKey, int port = 0)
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

    public string LanguagesEndPoint => BaseAddress + "languages";

    public string TranslatorEndPoint => BaseAddress + "translate";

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
            var (status, contentType, body) = request.Url!.AbsolutePath switch
            {
                "/sts/v1.0/issueToken" when request.HttpMethod == "POST" => IssueToken(request),
                "/languages" when request.HttpMethod == "GET" => GetLanguages(request),
                "/translate" when request.HttpMethod == "POST" => Translate(request, await new StreamReader(request.InputStream, Encoding.UTF8).ReadToEndAsync()),
                _ => Error(404, 404000, "The requested resource was not found."),
            };
            response.StatusCode = status;
            response.ContentType = contentType;
            var bytes = Encoding.UTF8.GetBytes(body);
            response.ContentLength64 = bytes.Length;
            await response.OutputStream.WriteAsync(bytes);
        }
        finally
        {
            response.Close();
        }
    }

    private (int, string, string) IssueToken(HttpListenerRequest request)
    {
        if (request.Headers["Ocp-Apim-Subscription-Key"] != _subscriptionKey)
        {
            return Error(401, 401000, "Access denied due to invalid subscription key.");
        }

        // The token is 32 random bytes in Base64 and stays valid until the server stops, whereas
        // the service issues a JWT that expires after ten minutes.
        var token = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
        _tokens[token] = 0;
        return (200, "text/plain; charset=utf-8", token);
    }

    private static (int, string, string) GetLanguages(HttpListenerRequest request)
    {
        if (request.QueryString["api-version"] != "3.0")
        {
            return Error(400, 400021, "The API version parameter is missing or invalid.");
        }

        var result = new JsonObject();
        var scope = request.QueryString["scope"];
        // With no scope, only the translation group is returned; the service also returns its
        // transliteration and dictionary groups in that case.
        if (scope is null || scope.Split(',').Contains("translation"))
        {
            var translation = new JsonObject();
            foreach (var (code, name, nativeName) in Languages)
            {
                translation[code] = new JsonObject { ["name"] = name, ["nativeName"] = nativeName, ["dir"] = "ltr" };
            }
            result["translation"] = translation;
        }

        return (200, "application/json; charset=utf-8", result.ToJsonString());
    }

    private (int, string, string) Translate(HttpListenerRequest request, string body)
    {
        if (request.QueryString["api-version"] != "3.0")
        {
            return Error(400, 400021, "The API version parameter is missing or invalid.");
        }

        if (!IsAuthorized(request))
        {
            return Error(401, 401000, "The request is not authorized because credentials are missing or invalid.");
        }

        // Only one target language is read. Several to parameters come back comma-joined, as
        // "de,fr", which fails IsSupported and gives 400036, whereas the service translates into
        // each target.
        var to = request.QueryString["to"];
        if (to is null || !IsSupported(to))
        {
            return Error(400, 400036, "The target language (\"To\" field) is missing or invalid.");
        }

        var from = request.QueryString["from"];
        if (from is not null && !IsSupported(from))
        {
            return Error(400, 400035, "The source language (\"From\" field) is not valid.");
        }

        var html = request.QueryString["textType"] == "html";
        JsonArray? texts;
        try
        {
            texts = JsonNode.Parse(body) as JsonArray;
        }
        catch (JsonException)
        {
            texts = null;
        }
        if (texts is null || texts.Any(x => x?["Text"] is null))
        {
            return Error(400, 400074, "The body of the request is not valid JSON.");
        }

        var result = new JsonArray();
        foreach (var item in texts)
        {
            var text = item!["Text"]!.GetValue<string>();
            var entry = new JsonObject();
            if (from is null)
            {
                // Detect reports only ja, for any kana or CJK ideograph, or en otherwise, always
                // with score 1.0, whereas the service detects across its whole language list and
                // scores its confidence.
                entry["detectedLanguage"] = new JsonObject { ["language"] = Detect(text), ["score"] = 1.0 };
            }
            // In place of a translation, each run is marked with the target code, so the service's
            // translated text never appears here.
            entry["translations"] = new JsonArray(new JsonObject { ["text"] = html ? TranslateHtml(text, to) : Mark(text, to), ["to"] = to });
            result.Add(entry);
        }

        return (200, "application/json; charset=utf-8", result.ToJsonString());
    }

    private bool IsAuthorized(HttpListenerRequest request)
    {
        var authorization = request.Headers["Authorization"];
        if (authorization is not null && authorization.StartsWith("Bearer "))
        {
            return _tokens.ContainsKey(authorization["Bearer ".Length..]);
        }

        return request.Headers["Ocp-Apim-Subscription-Key"] == _subscriptionKey;
    }

    private static bool IsSupported(string code) => Languages.Any(x => x.Code == code);

    private static string Detect(string text) => Regex.IsMatch(text, @"[\p{IsHiragana}\p{IsKatakana}\p{IsCJKUnifiedIdeographs}]") ? "ja" : "en";

    /// <summary>
    /// Blank runs, including a lone zero-width space, are kept as they are.
    /// </summary>
    private static string Mark(string text, string to) => text.All(c => char.IsWhiteSpace(c) || c == '\u200B') ? text : $"[{to}]{text}";

    /// <summary>
    /// Markup is copied, every text run is marked, and an mstrans:dictionary element is replaced
    /// by its translation attribute.
    /// </summary>
    private static string TranslateHtml(string html, string to)
    {
        const string dictionaryEnd = "</mstrans:dictionary>";
        var builder = new StringBuilder();
        var i = 0;
        while (i < html.Length)
        {
            if (html[i] != '<')
            {
                var next = html.IndexOf('<', i);
                if (next < 0) next = html.Length;
                builder.Append(Mark(html[i..next], to));
                i = next;
                continue;
            }

            var end = TagEnd(html, i);
            var tag = html[i..(end + 1)];
            if (tag.StartsWith("<mstrans:dictionary", StringComparison.OrdinalIgnoreCase))
            {
                // The value may be double-quoted, single-quoted or bare, as HTML allows.
                var value = Regex.Match(tag, @"translation\s*=\s*(?:""(?<v>[^""]*)""|'(?<v>[^']*)'|(?<v>[^\s>]+))");
                builder.Append(value.Groups["v"].Value);
                var close = html.IndexOf(dictionaryEnd, end, StringComparison.OrdinalIgnoreCase);
                i = close < 0 ? html.Length : close + dictionaryEnd.Length;
                continue;
            }

            builder.Append(tag);
            i = end + 1;
        }

        return builder.ToString();
    }

    /// <summary>
    /// The closing bracket of the tag starting at start; brackets inside quoted attribute values do
    /// not end it.
    /// </summary>
    private static int TagEnd(string html, int start)
    {
        char? quote = null;
        for (var i = start + 1; i < html.Length; i++)
        {
            var c = html[i];
            if (quote is not null)
            {
                if (c == quote) quote = null;
            }
            else if (c is '"' or '\'')
            {
                quote = c;
            }
            else if (c == '>')
            {
                return i;
            }
        }

        return html.Length - 1;
    }

    private static (int, string, string) Error(int status, int code, string message)
        => (status, "application/json; charset=utf-8", new JsonObject { ["error"] = new JsonObject { ["code"] = code, ["message"] = message } }.ToJsonString());
}
