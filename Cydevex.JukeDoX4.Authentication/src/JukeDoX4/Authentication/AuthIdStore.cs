/*
 * Keeps the user's registration fields (serial code, media number, contact details, shop) in a
 * JSON file whose path comes from the current authentication options. Each field is stored as a
 * Base64 string of data encrypted with key material derived from the ComputerId. The constructor
 * takes the ComputerId from the shared ComputerIdStore and calls Load at once, so the properties
 * hold the stored values as soon as the object exists. Load reads the file through ReadJson and
 * decrypts each key with ReadValue. Save re-reads the file, replaces each key through SetValue and
 * Encrypt, and rewrites the whole file. Load swallows every error, while Save logs and rethrows
 * errors outside the per-field step.
 */
using System.IO;
using System.Reactive.Disposables;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Logging;
using Reactive.Bindings;
using Cydevex.Extensions.Cryptography;
using Cydevex.Extensions.Diagnostics;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;

namespace Cydevex.JukeDoX4.Authentication;

/// <summary>
///     認証に利用するID情報を読み書きします。
/// </summary>
[Disposable]
[Logging]
public sealed partial class AuthIdStore : IDisposable
{
    private static readonly JsonSerializerOptions JsonSerializerOptions = new()
    {
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
    };

    private readonly AuthenticationOptionOwner _settingManager;

    public AuthIdStore(AuthenticationOptionOwner settingManager, ComputerIdStore computerIdStore)
    {
        _settingManager = settingManager;
        // This is the same reactive property that ComputerIdStore exposes, so selecting another
        // hardware id there changes the key material used by later Load and Save calls.
        ComputerId = computerIdStore.ComputerId;
        Load();
    }

    public string SerialCode { get; set; } = "";
    public string MediaNumber { get; set; } = "";
    public string Name { get; set; } = "";
    public string CompanyName { get; set; } = "";
    public string CompanySection { get; set; } = "";
    public string Address { get; set; } = "";
    public string Tel { get; set; } = "";
    public string Mail { get; set; } = "";
    public string Shop { get; set; } = "";

    public ReadOnlyReactivePropertySlim<string> ComputerId { get; }

    public void Load()
    {
        try
        {
            var json = ReadJson();
            // The id is read once, so every field in this pass uses the same key material.
            var computerId = ComputerId.Value;
            // When there is no readable file, the properties keep their current values rather than
            // being reset.
            if (json is not null)
            {
                SerialCode = ReadValue(json, "SerialCode", computerId);
                MediaNumber = ReadValue(json, "MediaNumber", computerId);
                Name = ReadValue(json, "Name", computerId);
                CompanyName = ReadValue(json, "CompanyName", computerId);
                CompanySection = ReadValue(json, "CompanySection", computerId);
                Address = ReadValue(json, "Address", computerId);
                Tel = ReadValue(json, "Tel", computerId);
                Mail = ReadValue(json, "Mail", computerId);
                Tel = ReadValue(json, "Tel", computerId);
                Shop = ReadValue(json, "Shop", computerId);
            }
        }
        catch (Exception ex)
        {
            _logger.OnError()?.LogAuthIdStoreSaveError(ex);
        }
    }

    public void Save()
    {
        try
        {
            // Starting from the existing file keeps any keys this class does not write. A missing
            // or unreadable file starts from an empty object.
            var json = ReadJson() ?? new JsonObject();
            var computerId = ComputerId.Value;
            SetValue(json, "SerialCode", SerialCode, computerId);
            SetValue(json, "MediaNumber", MediaNumber, computerId);
            SetValue(json, "Name", Name, computerId);
            SetValue(json, "CompanyName", CompanyName, computerId);
            SetValue(json, "CompanySection", CompanySection, computerId);
            SetValue(json, "Address", Address, computerId);
            SetValue(json, "Tel", Tel, computerId);
            SetValue(json, "Mail", Mail, computerId);
            SetValue(json, "Tel", Tel, computerId);
            SetValue(json, "Shop", Shop, computerId);
            var filePath = _settingManager.CurrentValue.DataFile.Path.AsFilePath();
            // Creates missing folders so that opening the file does not fail on an absent
            // directory.
            filePath.EnsureParentDirectoryExists();
            // FileMode.Create truncates an existing file, so the tree built above replaces its
            // whole contents.
            using var fs = File.Open(filePath.GetWritePathOrThrow(), FileMode.Create, FileAccess.ReadWrite,
                FileShare.ReadWrite);
            using var writer = new Utf8JsonWriter(fs, new JsonWriterOptions
            {
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
            });
            json.WriteTo(writer, JsonSerializerOptions);
        }
        catch (Exception ex)
        {
            _logger.OnError()?.LogAuthIdStoreSaveError(ex);
            // Unlike Load, write failures reach the caller after being logged.
            throw;
        }

        // Removing and then adding keeps one entry per key. If encryption throws, the error is
        // only logged, that key stays removed, and the remaining fields are still written.
        void SetValue(JsonObject json, string propKey, string value, string computerId)
        {
            try
            {
                if (json.ContainsKey(propKey)) json.Remove(propKey);
                var id = Convert.ToBase64String(Encrypt(value, computerId));
                json.Add(propKey, JsonValue.Create(id));
            }
            catch (Exception ex)
            {
                _logger.OnError()?.LogAuthIdStoreSaveError(ex);
            }
        }
    }

    /// <summary>
    /// Returns null when the options give no path, the file is missing, or the content is the JSON
    /// literal null. It also returns null when parsing fails or the root is not an object, because
    /// AsObject throws and that exception is caught and logged here.
    /// </summary>
    private JsonObject? ReadJson()
    {
        try
        {
            var path = _settingManager.CurrentValue.DataFile.Path;
            if (path is not null && File.Exists(path))
            {
                using var fs = File.OpenRead(path);
                return JsonNode.Parse(fs)?.AsObject();
            }

            return null;
        }
        catch (Exception ex)
        {
            _logger.OnError()?.LogAuthIdStoreReadJsonError(ex);
            return null;
        }
    }

    /// <summary>
    /// Pass and IV are both derived from the ComputerId with fixed arguments, so Decrypt can
    /// rebuild them from the same id. The text is encoded as UTF-8 without a BOM. Being static,
    /// this method logs through StaticLogger and rethrows, leaving the decision to the caller's
    /// handler.
    /// </summary>
    private static byte[] Encrypt(string data, string computerId)
    {
        try
        {
            var pass = Secret.GetPass(computerId, 12543).ToArray();
            var iv = Secret.GetIv(computerId, 978).ToArray();
            var rawData = new UTF8Encoding(false).GetBytes(data);
            return Secret.Encrypt(rawData, pass, iv);
        }
        catch (Exception ex)
        {
            StaticLogger.OnError()?.LogAuthIdStoreEncryptError(ex);
            throw;
        }
    }

    /// <summary>
    /// Mirrors Encrypt, using the same arguments to Secret, and reads the decrypted bytes back as
    /// UTF-8.
    /// </summary>
    private static string Decrypt(byte[] data, string computerId)
    {
        try
        {
            var pass = Secret.GetPass(computerId, 12543).ToArray();
            var iv = Secret.GetIv(computerId, 978).ToArray();
            var utf8Encoding = new UTF8Encoding(false);
            var b = Secret.Decrypt(data, pass, iv);
            return utf8Encoding.GetString(b);
        }
        catch (Exception ex)
        {
            StaticLogger.OnError()?.LogAuthIdStoreDecryptError(ex);
            throw;
        }
    }

    /// <summary>
    /// Returns "" when the key is absent, its value is null, or Base64 decoding or decryption
    /// throws, so one bad field never stops Load. An object, an array or a non-string value also
    /// ends up as "", because AsValue or GetValue&lt;string&gt; throws.
    /// </summary>
    private string ReadValue(JsonObject json, string propKey, string computerId)
    {
        try
        {
            if (json.TryGetPropertyValue(propKey, out var jsonNode))
            {
                var json1 = jsonNode?.AsValue();
                if (json1 is not null)
                {
                    var base64 = json1.GetValue<string>();
                    if (base64 is not null)
                    {
                        var decrypted = Decrypt(Convert.FromBase64String(base64), computerId);
                        return decrypted;
                    }
                }
            }

            return "";
        }
        catch (Exception ex)
        {
            _logger.OnError()?.LogAuthIdStoreSaveError(ex);
            return "";
        }
    }

    /// <summary>
    /// The pattern is not anchored, so any run of 32 matching characters anywhere in id is enough.
    /// </summary>
    private static bool IsValid(string id)
    {
        return Regex.IsMatch(id, "[0-9a-fA-f]{32}");
    }
}
