/*
 * Asynchronous forms of the registry's Load and Save, where each settings object is a named
 * top-level property of one JSON file. Both public methods take _locker first, so a load, or a
 * save's whole read-then-rewrite, runs while the registry's locker is held. Both read through
 * ReadJsonAsync, which returns a parsed document, the sections it could recover, or null.
 * LoadAsync turns every missing or failing case into a new TSetting. SaveAsync picks one of three
 * local writers, and each of them truncates the file and writes a fresh root object.
 */
using System.Text.Json;
using Cydevex.Extensions.Json;
using Cydevex.Extensions.Logging;
using ZLogger;


namespace Cydevex.Extensions.Options;

public partial class JsonSettingRegistry
{
    /// <summary>
    /// Looks up key in the root object and deserializes that property. A missing file, a missing
    /// key, a JSON null value, a shape mismatch or a read failure all yield new TSetting() rather
    /// than an exception. Matching is ordinal and case-sensitive, so "window" does not find a
    /// "Window" section.
    /// </summary>
    public async Task<TSetting> LoadAsync<TSetting>(string key, JsonSerializerOptions options = null, CancellationToken cancellationToken = default) 
        where TSetting : class, new()
    {
        using var _ = await _locker.LockAsync();
        
        options ??= JsonSerializerOptions;
        // The document holds pooled buffers, so the using statement disposes it once this method
        // returns.
        using var rootElement = await ReadJsonAsync(options, cancellationToken);
        if (rootElement == null)
        {
            return new TSetting();
        }

        try
        {
            // A root that is not an object, such as an array, makes TryGetProperty throw
            // InvalidOperationException, which the catch below turns into a default instance.
            if (!rootElement.RootElement.TryGetProperty(key, out var setting))
            {
                _logger.OnDebug()?.ZLogDebugWithPayload(new
                        { SettingFile, key, rootElement, options },
                    "Json設定プロパティなし");
                return new TSetting();
            }

            var setting1 = JsonSerializer.Deserialize<TSetting>(setting, options);
            // Null comes back only when the stored value is the literal null, as in {"Window":
            // null}. A value of the wrong shape throws JsonException and reaches the catch
            // instead.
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
    /// Rewrites the whole file with key holding the serialized setting and every other top-level
    /// section kept in its order. Errors inside the three writers are logged and swallowed, so the
    /// task completes normally even if nothing was written.
    /// </summary>
    public async Task SaveAsync<TSetting>(string key, TSetting setting, JsonSerializerOptions options = null, CancellationToken cancellationToken = default) 
        where TSetting : class, new()
    {
        using var _ = await _locker.LockAsync();
        
        options ??= JsonSerializerOptions;
        var writerOption = options.ToWriterOptions(false);
        // The read stream is closed before this returns, so the FileShare.None open in the writers
        // does not collide with it.
        using var currentJson = await ReadJsonAsync(options, cancellationToken);

        if (currentJson == null)
        {
            // This is reached when the file is missing, unreadable or the read was cancelled. A
            // cancelled read leaves the file as it is; otherwise the file is replaced by one
            // holding only this section.
            if (cancellationToken.IsCancellationRequested) return;
            await NewConfigIfCurrentNull(cancellationToken);
            return;
        }

        // If the file holds duplicate names, exists is true and the update path replaces every
        // duplicate.
        var exists = currentJson.RootElement.TryGetProperty(key, out var _);

        if (exists)
        {
            // currentJson stays undisposed across these awaits, because its using scope ends only
            // when SaveAsync returns.
            await UpdateSettingSection(cancellationToken);
        }
        else
        {
            await AddSettingSection(cancellationToken);
        }

        return;
        
        // FileMode.Create empties the file at open. Because the value is serialized before its
        // name is written, a serialization failure still leaves the valid file {}.
        async Task NewConfigIfCurrentNull(CancellationToken cancellationToken)
        {
            try
            {
                await using var stream = File.Open(SettingFile, FileMode.Create, FileAccess.Write, FileShare.None);
                // Declared after the stream so it is disposed first; disposing the writer flushes
                // its buffered bytes into the stream before the stream closes.
                await using var writer = new Utf8JsonWriter(stream, writerOption);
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
        
        // Copies the root's properties in order and substitutes the new value where the name
        // equals key. For example, {"A":1,"B":2} saved with key "A" becomes {"A":<setting>,"B":2}.
        // If serialization fails, the continue also skips the old value, so the section is absent
        // from the rewritten file.
        async Task UpdateSettingSection(CancellationToken cancellationToken)
        {
            try
            {
                await using var stream = File.Open(SettingFile, FileMode.Create, FileAccess.Write, FileShare.None);
                await using var writer = new Utf8JsonWriter(stream, writerOption);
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

                            // Keeps the copy below from writing the old value of this section a
                            // second time.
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

        // Writes the existing sections unchanged and then appends key last. For example, {"A":1}
        // saved with key "B" becomes {"A":1,"B":<setting>}.
        async Task AddSettingSection(CancellationToken cancellationToken)
        {
            try
            {
                await using var stream = File.Open(SettingFile, FileMode.Create, FileAccess.Write, FileShare.None);
                await using var writer = new Utf8JsonWriter(stream, writerOption);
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
    /// This returns null for an absent or unreadable file and a cancelled parse alike, because
    /// OperationCanceledException is caught with everything else. An invalid file gives the
    /// sections that are complete.
    /// </summary>
    private async Task<JsonDocument> ReadJsonAsync(
        JsonSerializerOptions options,
        CancellationToken cancellationToken)
    {
        // An absent file is reported at debug level here rather than as a FileNotFoundException in
        // the error catch.
        if (!File.Exists(SettingFile))
        {
            _logger.OnDebug()?.ZLogDebugWithPayload(new { SettingFile, options }, "Json設定ファイルなし");
            return null;
        }

        try
        {
            var documentOptions = options.ToDocumentOptions();

            await using var stream = File.OpenRead(SettingFile);

            // The caller owns the returned document and disposes it with using.
            var rootElement =
                await JsonDocument.ParseAsync(stream, documentOptions, cancellationToken);

            _logger.OnDebug()?.ZLogDebugWithPayload(new { SettingFile, rootElement, options }, "Json設定ファイル読み込み成功");
            return rootElement;
        }
        catch (JsonException e)
        {
            _logger.OnError()?.ZLogErrorWithPayload(e, new { SettingFile, options }, $"Json設定ファイル解析エラー 完全な設定のみ復元");
            return RecoverSections(options);
        }
        catch (Exception e)
        {
            _logger.OnError()?.ZLogErrorWithPayload(e, new { SettingFile, options }, $"Json設定ファイル読み込みエラー");
            return null;
        }
    }
}
