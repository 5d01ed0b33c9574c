/*
 * Stores several independent settings objects as named top-level properties of one JSON file and
 * reads or writes one of them per call. Load deserializes a single property and falls back to a
 * new instance on any failure. Save reads the current file, then truncates it and writes a new
 * root object with the target property replaced or appended. Each call holds the instance's
 * _locker from the read until the write ends. When the file fails to parse, RecoverSections
 * rebuilds a document from its complete leading sections, so both Load and the next Save keep
 * them.
 */
using System.Buffers;
using System.Runtime.Serialization;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using Cydevex.Extensions.Json;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Threading;
using Cydevex.SourceGenerators.Logging;
using ZLogger;

namespace Cydevex.Extensions.Options;

[Logging(staticLoggerName:"StaticLogger", instanceLoggerName: "_logger")]
public partial class JsonSettingRegistry
{
    /// <summary>
    /// One locker per instance, so exclusion covers only calls through the same registry. Two
    /// registries on the same path do not wait for each other.
    /// </summary>
    private readonly AsyncLocker _locker = new AsyncLocker();

    /// <summary>
    /// Keeps the logger out of data-contract serialization.
    /// </summary>
    [IgnoreDataMember]
    private readonly ILogger<JsonSettingRegistry> _logger = LogManager.CreateLogger<JsonSettingRegistry>();

    /// <summary>
    /// jsonSerializerOptions becomes the default used whenever a caller passes null options.
    /// </summary>
    public JsonSettingRegistry(string settingFile, JsonSerializerOptions jsonSerializerOptions)
    {
        SettingFile = settingFile;
        JsonSerializerOptions = jsonSerializerOptions;
    }

    public string SettingFile { get; }
    public JsonSerializerOptions JsonSerializerOptions { get; }

    /// <summary>
    /// Synchronous twin of LoadAsync with the same fallbacks. For example, with the file
    /// {"Window":{"Width":800}}, Load("Window") deserializes that object, while Load("Theme")
    /// returns a fresh default instance.
    /// </summary>
    public TSetting Load<TSetting>(string key, JsonSerializerOptions options = null)
        where TSetting : class, new()
    {
        using var _ = _locker.Lock();
        options ??= JsonSerializerOptions;
        using var rootElement = ReadJson(options);
        if (rootElement == null)
        {
            return new TSetting();
        }

        try
        {
            if (!rootElement.RootElement.TryGetProperty(key, out var setting))
            {
                _logger.OnDebug()?.ZLogDebugWithPayload(new
                        { SettingFile, key, rootElement, options },
                    "Json設定プロパティなし");
                return new TSetting();
            }

            var setting1 = JsonSerializer.Deserialize<TSetting>(setting, options);
            if (setting1 == null)
            {
                _logger.OnDebug()?.ZLogDebugWithPayload(new
                        { SettingFile, key, rootElement, options },
                    "Json設定プロパティデシリアライズ失敗");
                return new TSetting();
            }
            
            _logger.OnDebug()?.ZLogDebugWithPayload(new
                    { SettingFile, key, rootElement, options, value = setting1},
                "Json設定読み込み成功");
            return setting1;
        } catch (Exception e)
        {
            _logger.OnError()?.ZLogErrorWithPayload(e,new
                { SettingFile, key, rootElement, options }, $"Json設定ファイル解析エラー");
            return new TSetting();
        }
    }

    /// <summary>
    /// Synchronous twin of SaveAsync. Everything from the read to the final write happens under the
    /// lock, so another call through this instance cannot change the file between the read and the
    /// rewrite.
    /// </summary>
    public void Save<TSetting>(string key, TSetting setting, JsonSerializerOptions options = null) 
        where TSetting : class, new()
    {
        using var _ = _locker.Lock();
        
        options ??= JsonSerializerOptions;
        var writerOption = options.ToWriterOptions(false);
        // ReadJson closes its stream before returning, so the exclusive write opens below can
        // truncate the file.
        using var currentJson = ReadJson(options);

        if (currentJson == null)
        {
            // This path runs when the file is absent or cannot be read. A file that only fails to
            // parse comes back from ReadJson with its complete sections, which are kept.
            NewConfigIfCurrentNull();
            return;
        }

        var exists = currentJson.RootElement.TryGetProperty(key, out var _);

        if (exists)
        {
            UpdateSettingSection();
        }
        else
        {
            AddSettingSection();
        }

        return;
        
        void NewConfigIfCurrentNull()
        {
            try
            {
                using var stream = File.Open(SettingFile, FileMode.Create, FileAccess.Write, FileShare.None);
                // Disposed before the stream, which flushes the JSON into it. If serialization
                // fails, the file ends up as {}.
                using var writer = new Utf8JsonWriter(stream, writerOption);
                writer.WriteStartObject();
                try
                {
                    var element = JsonSerializer.SerializeToElement(setting, options);
                    writer.WritePropertyName(key);
                    element.WriteTo(writer);
                }
                catch (Exception e)
                {
                    _logger.OnError()?.ZLogErrorWithPayload(e,new { SettingFile, key, setting, options }, $"Json設定書き込み-新規ファイル作成 シリアライズ失敗");
                }
                writer.WriteEndObject();
                _logger.OnDebug()?.ZLogDebugWithPayload(new { SettingFile, key, setting, options }, "Json設定書き込み-新規ファイル作成 成功");

            }
            catch (Exception e)
            {
                _logger.OnError()?.ZLogErrorWithPayload(e,new { SettingFile, key, setting, options }, $"Json設定書き込み-新規ファイル作成 失敗");
            }
        }
        
        // Replaces every property whose name equals key in its original position and copies all
        // others verbatim. If serializing the setting throws, that section is dropped rather than
        // kept with its old value.
        void UpdateSettingSection()
        {
            try
            {
                using var stream = File.Open(SettingFile, FileMode.Create, FileAccess.Write, FileShare.None);
                using var writer = new Utf8JsonWriter(stream, writerOption);
                writer.WriteStartObject();
                try
                {
                    foreach (var element in currentJson.RootElement.EnumerateObject())
                    {
                        if (element.NameEquals(key))
                        {
                            try
                            {
                                var element1 = JsonSerializer.SerializeToElement(setting, options);
                                writer.WritePropertyName(key);
                                element1.WriteTo(writer);
                            }
                            catch (Exception e)
                            {
                                _logger.OnError()?.ZLogErrorWithPayload(e,new { SettingFile, key, setting, options }, $"Json設定書き込み-プロパティ更新 プロパティ更新失敗");
                            }

                            continue;
                        }

                        try
                        {
                            element.WriteTo(writer);
                        }
                        catch (Exception e)
                        {
                            _logger.OnError()?.ZLogErrorWithPayload(e,new { SettingFile, key, setting, options }, $"Json設定書き込み-プロパティ更新 プロパティコピー失敗");
                        }
                    }
                }
                catch (Exception e)
                {
                    _logger.OnError()?.ZLogErrorWithPayload(e,new { SettingFile, key, setting, options }, $"Json設定書き込み-プロパティ更新 プロパティ読み込み失敗");
                }
        
                writer.WriteEndObject();
                _logger.OnDebug()?.ZLogDebugWithPayload(new { SettingFile, key, setting, options }, "Json設定書き込み-プロパティ更新 成功");
            }
            catch (Exception e)
            {
                _logger.OnError()?.ZLogErrorWithPayload(e,new { SettingFile, key, setting, options }, $"Json設定書き込み-プロパティ更新 失敗");
            }
        }

        // Copies all existing sections, then adds key as the last property, so existing order
        // never changes.
        void AddSettingSection()
        {
            try
            {
                using var stream = File.Open(SettingFile, FileMode.Create, FileAccess.Write, FileShare.None);
                using var writer = new Utf8JsonWriter(stream, writerOption);
                writer.WriteStartObject();
                try
                {
                    foreach (var element in currentJson.RootElement.EnumerateObject())
                    {
                        element.WriteTo(writer);
                    }
                }
                catch (Exception e)
                {
                    _logger.OnError()?.ZLogErrorWithPayload(e,new { SettingFile, key, setting, options }, $"Json設定書き込み-プロパティ追加 プロパティコピー失敗");
                }

                try
                {
                    // The section is serialized before its name is written, so a failure leaves
                    // no dangling name, and the closing brace below is written in any case.
                    var element = JsonSerializer.SerializeToElement(setting, options);
                    writer.WritePropertyName(key);
                    element.WriteTo(writer);
                }
                catch (Exception e)
                {
                    _logger.OnError()?.ZLogErrorWithPayload(e,new { SettingFile, key, setting, options }, $"Json設定書き込み-プロパティ追加 プロパティ追加失敗");
                }
                writer.WriteEndObject();
                _logger.OnDebug()?.ZLogDebugWithPayload(new { SettingFile, key, setting, options }, "Json設定書き込み-プロパティ追加 成功");
            }
            catch (Exception e)
            {
                _logger.OnError()?.ZLogErrorWithPayload(e,new { SettingFile, key, setting, options }, $"Json設定書き込み-プロパティ追加 失敗");
            }
        }
    }

    /// <summary>
    /// Returns null either when the file is absent or when it cannot be opened. Callers treat both
    /// cases alike: Load falls back to defaults and Save starts a new file. A file that cannot be
    /// parsed gives the sections that are complete.
    /// </summary>
    private JsonDocument ReadJson(JsonSerializerOptions options)
    {
        // Reports an absent file at debug level without throwing. The file can still vanish before
        // it is opened, and the general catch handles that case.
        if (!File.Exists(SettingFile))
        {
            _logger.OnDebug()?.ZLogDebugWithPayload(new { SettingFile, options }, "Json設定ファイルなし");
            return null;
        }
            
        try
        {
            // RecoverSections copies the three reader settings of these document options, so both
            // passes accept the same comments and trailing commas.
            var documentOptions = options.ToDocumentOptions();
                
            using var stream = File.OpenRead(SettingFile);
            // Parse reads the whole stream. The caller owns the document and must dispose it.
            var rootElement = JsonDocument.Parse(stream, documentOptions);
                
            _logger.OnDebug()?.ZLogDebugWithPayload(new { SettingFile, rootElement, options }, "Json設定ファイル読み込み成功");
            return rootElement;
        } 
        catch (JsonException e)
        {
            _logger.OnError()?.ZLogErrorWithPayload(e,new { SettingFile, options }, $"Json設定ファイル解析エラー 完全な設定のみ復元");
            // Only syntax errors are recovered; I/O and permission errors take the catch below and
            // give null.
            return RecoverSections(options);
        }
        catch (Exception e)
        {
            _logger.OnError()?.ZLogErrorWithPayload(e,new { SettingFile, options }, $"Json設定ファイル読み込みエラー");
            return null;
        }
    }


    /// <summary>
    /// Keeps the sections of a broken or half-written file that are complete, in their order, up
    /// to the first damaged one, so neither Load nor the next Save loses them. Null when the file
    /// cannot be read.
    /// </summary>
    private JsonDocument RecoverSections(JsonSerializerOptions options)
    {
        try
        {
            var json = File.ReadAllBytes(SettingFile).AsSpan();
            // Utf8JsonReader does not skip a UTF-8 byte order mark, so its three bytes are sliced
            // off first.
            if (json.StartsWith("\uFEFF"u8)) json = json[3..];

            // The rebuilt object is written into memory and parsed at the end, so the caller gets
            // a normal JsonDocument.
            var buffer = new ArrayBufferWriter<byte>();
            using (var writer = new Utf8JsonWriter(buffer))
            {
                writer.WriteStartObject();
                try
                {
                    var documentOptions = options.ToDocumentOptions();
                    var reader = new Utf8JsonReader(json, new JsonReaderOptions
                    {
                        AllowTrailingCommas = documentOptions.AllowTrailingCommas,
                        CommentHandling = documentOptions.CommentHandling,
                        MaxDepth = documentOptions.MaxDepth,
                    });
                    // A file whose first token is not an object leaves the loop unrun, so the
                    // result is the empty object {}.
                    if (reader.Read() && reader.TokenType == JsonTokenType.StartObject)
                    {
                        // The loop ends at the closing brace of the root, because that token is
                        // not a PropertyName.
                        while (reader.Read() && reader.TokenType == JsonTokenType.PropertyName)
                        {
                            var name = reader.GetString()!;
                            // Stops cleanly when the input ends right after a name.
                            if (!reader.Read()) break;
                            // ParseValue consumes the whole value and throws JsonException if that
                            // value is incomplete. The name is written only after this succeeds,
                            // so a damaged section never leaves a name without a value. For
                            // example, {"a":1,"b":{"x": recovers as {"a":1}.
                            using var value = JsonDocument.ParseValue(ref reader);
                            writer.WritePropertyName(name);
                            value.RootElement.WriteTo(writer);
                        }
                    }
                }
                catch (JsonException)
                {
                    // The damaged section and everything after it are left out.
                }
                // Runs after a caught JsonException too, so the buffer always holds a closed,
                // valid object.
                writer.WriteEndObject();
            }

            return JsonDocument.Parse(buffer.WrittenMemory);
        }
        catch (Exception e)
        {
            _logger.OnError()?.ZLogErrorWithPayload(e,new { SettingFile, options }, $"Json設定ファイル復元エラー");
            return null;
        }
    }

    /// <summary>
    /// Named as the static logger in the class's Logging attribute, alongside the instance logger
    /// _logger.
    /// </summary>
    [IgnoreDataMember]
    private static readonly ILogger StaticLogger = LogManager.CreateLogger("JsonSettingRegistry");
}
