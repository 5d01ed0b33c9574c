/*
 * Handles online license activation and the local cache of the license data it gets back. The
 * constructor seeds a LicenseRequestEditor from the ID store and machine info, and derives
 * reactive state from it: a serial-code status text and an "authenticate allowed" flag.
 * AuthenticateAsync sends the editor's request to the HTTP service, then validates and caches the
 * returned license. On success it saves the cache and copies the editor fields back into the ID
 * store. Load reads the data file, decrypts entries for this computer ID and renews expired or
 * version-mismatched entries through the service before validating them. Save rewrites only the
 * "Online" section of the shared JSON data file.
 */
using System.IO;
using System.Reactive.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Logging;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Reactive.Bindings.Notifiers;
using Cydevex.Extensions.Authentication;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions.Diagnostics;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Reactive;
using Cydevex.JukeDoX4.Authentication.Editor;
using Cydevex.JukeDoX4.Authentication.HTTP;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using ZLogger;

namespace Cydevex.JukeDoX4.Authentication.Online;

[Disposable("_d")]
[Logging("StaticLogger", "_logger")]
public sealed partial class OnlineAuthenticator : ICachedAuthenticationDataProvider
{

    private static readonly JsonSerializerOptions JsonSerializerOptions = new()
    {
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
    };

    /// <summary>
    /// Top-level key in the data file under which this class stores its entries; other top-level
    /// keys in the file are left alone.
    /// </summary>
    private static string JsonProperty { get; } = "Online";
    /// <summary>
    /// Type tag written on each saved entry; Load skips entries whose tag differs.
    /// </summary>
    private static string JsonKindValue { get; } = "Online";

    /// <summary>
    /// Every license kept for saving, whether or not it passed validation; Save writes the whole
    /// list.
    /// </summary>
    public ObservableList<OnlineCachedAuthenticationData> InternalCached { get; } = new();
    public BusyNotifier BusyNotifier { get; } = new();

    public AuthIdStore IdStore { get; }

    public LicenseRequestEditor Editor { get; }

    public ReadOnlyReactivePropertySlim<string> SerialCodeDetail { get; }

    public IReadOnlyReactiveProperty<bool> CanAuthenticate { get; }

    public ReactivePropertySlim<string> Result { get; }

    /// <summary>
    /// Read-only view of InternalValidated that exposes the entries as IAuthenticationData.
    /// </summary>
    public IReadonlyObservableList<IAuthenticationData> Validated { get; }

    /// <summary>
    /// Only entries whose Validate call succeeded; at most one per IsOverWritable match, since
    /// older matches are removed first.
    /// </summary>
    private ObservableList<OnlineAuthenticationData> InternalValidated { get; }

    private readonly AuthMiscInformation _authMiscInformation;
    private readonly AuthenticationOptionOwner _settingManager;
    private readonly UserActionHttpService _userHttpService;

    private readonly IAuthDialog _dialog;

    public OnlineAuthenticator(AuthIdStore idStore, AuthMiscInformation authMiscInformation, AuthenticationOptionOwner settingManager, UserActionHttpService userHttpService, IAuthDialog dialog)
    {
        IdStore = idStore;
        _authMiscInformation = authMiscInformation;
        _settingManager = settingManager;
        _userHttpService = userHttpService;
        _dialog = dialog;
        InternalValidated = new();
        // ToConverted with the identity lambda only changes the element type; the view is disposed
        // with this object through _d.
        Validated = InternalValidated
            .ToConverted(x => x)
            .AddTo(_d);
        Editor = new LicenseRequestEditor()
            .AddTo(_d);
        // Copies the stored user and machine data into the editor, so the form opens with the last
        // accepted values.
        Editor.SerialCode = IdStore.SerialCode;
        Editor.MediaNumber = IdStore.MediaNumber;
        Editor.ComputerId = IdStore.ComputerId.Value;
        Editor.Name = IdStore.Name;
        Editor.CompanyName = IdStore.CompanyName;
        Editor.CompanySection = IdStore.CompanySection;
        Editor.Address = IdStore.Address;
        Editor.Tel = IdStore.Tel;
        Editor.Mail = IdStore.Mail;
        Editor.Shop = IdStore.Shop;
        Editor.Version = _authMiscInformation.Version;
        Editor.Windows = _authMiscInformation.Windows;
        Editor.Host = _authMiscInformation.Host;
        Editor.WindowsUser = _authMiscInformation.WindowsUser;
        // isPushCurrentValueAtFirst plus the explicit initial value make the status text valid
        // before the user edits the serial code.
        SerialCodeDetail = Editor
            .ObserveProperty(x => x.SerialCode, isPushCurrentValueAtFirst: true)
            .Select(GetDetail)
            .ToReadOnlyReactivePropertySlim(GetDetail(Editor.SerialCode))
            .AddTo(_d);
        Result = new ReactivePropertySlim<string>("")
            .AddTo(_d);
        // Inverts BusyNotifier so it can be combined with the error check; it starts from the
        // current busy state, not a default.
        var notBusy = BusyNotifier
            .Select(x => !x)
            .ToReadOnlyReactivePropertySlim(!BusyNotifier.IsBusy)
            .AddTo(_d);
        var noErrors = Editor.CreateErrors
            .Select(x => x.IsEmpty())
            .ToReadOnlyReactivePropertySlim(Editor.CreateErrors.Value.IsEmpty());
        // Starts false and becomes true only while the notifier is idle and the editor reports no
        // creation errors.
        CanAuthenticate = Observables
            .AllTrue(new IObservable<bool>[] { notBusy, noErrors })
            .ToReadOnlyReactivePropertySlim(false);
        // Keeps the editor's computer ID in step with later changes in the store; the flow runs
        // only store-to-editor.
        IdStore.ComputerId
            .Subscribe(x => Editor.ComputerId = x)
            .AddTo(_d);
        return;

        // Turns a serial code into a status message and never throws: any exception from decoding
        // is returned as its message text.
        string GetDetail(string serialCode)
        {
            try
            {
                // Any code that is not exactly 24 characters is rejected before FromBase64 is
                // tried, including null.
                if (serialCode == null || serialCode.Length != 24)
                {
                    return "シリアルコードの形式が正しくありません。";
                }

                var sc = SerialCode.FromBase64(serialCode);
                if (sc!.HashMatch)
                {
                    // The issue date is formatted without zero padding, for example 2024-3-5.
                    return $"正式なシリアルコードであることが確認できました。製品グレード {sc.GradeName} 発行日 {sc.Time.Date:yyyy-M-d}";
                }

                return "シリアルコードの検証に失敗しました。";
            }
            catch(Exception ex)
            {
                return ex.Message;
            }
        }
    }

    /// <summary>
    /// Each decrypted entry is checked independently; a failing entry is logged inside
    /// CheckSavedAuthData and simply left out of the validated list.
    /// </summary>
    public void Load()
    {
        if (ReadJson() is { } json)
        {
            foreach (var authenticationData in Load(json, IdStore.ComputerId.Value))
            {
                _ = CheckSavedAuthData(authenticationData);
            }
        }
    }

    public void Save()
    {
        // Starts from the existing file so that keys other than the "Online" section survive the
        // rewrite; with no readable file a fresh object is used.
        var json = ReadJson() ?? new JsonObject();
        AddDataToJson(json);
        try
        {
            var fp = _settingManager.CurrentValue.DataFile.Path.AsFilePath();
            fp.EnsureParentDirectoryExists();
            // FileMode.Create truncates an existing file, so the whole JSON document is written
            // again each time.
            using var fs = File.Open(fp.GetWritePathOrThrow(), FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
            // The writer needs its own relaxed encoder, because writing a node to a Utf8JsonWriter
            // uses the writer's escaping settings.
            using var writer = new Utf8JsonWriter(fs, new JsonWriterOptions
            {
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
            });
            json.WriteTo(writer, JsonSerializerOptions);
        }
        catch (Exception ex)
        {
            _logger.OnError()?.ZLogError(ex, $"オンライン認証情報保存失敗");
            // Logged and rethrown, so callers such as AuthenticateAsync see the failure.
            throw;
        }
    }



    public async Task AuthenticateAsync()
    {
        // Both guards return silently, so calls made while busy or while the form has errors do
        // nothing.
        if (BusyNotifier.IsBusy) return;
        if (CanAuthenticate.Value == false) return;

        try
        {
            Result.Value = "";
            // The busy scope ends when this block exits, on success and on failure, which
            // re-enables CanAuthenticate.
            using var _ = BusyNotifier.ProcessStart();
            {
                var errors = Editor.CreateErrors.Value;
                if (errors is { Length: > 0 } )
                {
                    // The error lines are thrown here but caught by the outer handler, which only
                    // logs them: no dialog or Result text is produced.
                    throw new Exception(errors.ToLines());
                }
                var request = Editor.Request.Value;
                try
                {
                    var license = await _userHttpService.ActivateAsync(request);
                    var authenticated = new OnlineCachedAuthenticationData(license, Guid.NewGuid());
                    // CheckNewAuthData returns null when validation throws or fails, which leads
                    // to the else branch.
                    if (CheckNewAuthData(authenticated) is { } validated)
                    {
                        // Saved before the ID store is updated; if Save throws, the inner catch
                        // reports failure and the store keeps its old values.
                        Save();
                        IdStore.SerialCode = Editor.SerialCode;
                        IdStore.MediaNumber = Editor.MediaNumber;
                        IdStore.Name = Editor.Name;
                        IdStore.CompanyName = Editor.CompanyName;
                        IdStore.CompanySection = Editor.CompanySection;
                        IdStore.Address = Editor.Address;
                        IdStore.Tel = Editor.Tel;
                        IdStore.Mail = Editor.Mail;
                        IdStore.Shop = Editor.Shop;
                        IdStore.Save();
                        _logger.OnInformation()?.ZLogInformation($"オンライン認証成功", new { request, authenticated, validated });
                        Result.Value += "\r\n" + $"ライセンス認証に成功しました。\r\nユーザー名:{authenticated.Registration.Decrypted.Name}\r\nシリアルコード:{authenticated.Registration.SerialCode}\r\nコンピューター:{authenticated.Registration.ComputerId}\r\n有効期限:{authenticated.Registration.Expiration.LocalDateTime}";
                        // The dialog gets the validation's own outcome and error list, not a fixed
                        // success value.
                        _dialog.ShowResult(validated.Succeed, validated.Errors);
                    }
                    else
                    {
                        _logger.OnWarning()?.ZLogWarning($"オンライン認証失敗", new { request, authenticated });
                        Result.Value += "\r\nライセンス認証に失敗しました。\r\n認証サーバーされた返信された認証情報の検証に失敗しました。";
                        _dialog.ShowResult(false, ["認証情報を読み取ることができませんでした。"]);
                    }
                }
                catch (Exception ex)
                {
                    // Covers failures from the activation call, Save and IdStore.Save; each is
                    // logged, appended to Result and shown in the dialog.
                    _logger.OnError()?.ZLogError(ex, $"オンライン認証失敗", new { request });
                    Result.Value += "\r\nライセンス認証に失敗しました。\r\n" + ex.Message;
                    _dialog.ShowResult(false, [ex.Message]);
                }
            }
        }
        catch (Exception ex)
        {
            _logger.OnError()?.ZLogError(ex, $"");
        }
    }



    /// <summary>
    /// Returns null when no path is set, the file is missing, the root is not an object or parsing
    /// fails. Callers treat all of these as "no saved data".
    /// </summary>
    private JsonObject? ReadJson()
    {
        try
        {
            if (_settingManager.CurrentValue.DataFile.Path is { } path && File.Exists(path))
            {
                using var stream = File.OpenRead(path);
                return JsonNode.Parse(stream)?.AsObject();
            }
            return null;
        }
        catch (Exception ex)
        {
            _logger.OnError()?.ZLogError(ex, $"");
            return null;
        }
    }

    /// <summary>
    /// Returns an empty sequence when the "Online" key is missing or not an object. Decryption runs
    /// lazily while the caller enumerates, and entries that Decrypt returns as null for this
    /// computer ID are dropped.
    /// </summary>
    public IEnumerable<OnlineCachedAuthenticationData> Load(JsonObject json, string computerId)
    {
        try
        {
            if (!json.TryGetPropertyValue(JsonProperty, out var node)) return [];
            if (node is not JsonObject detail) return [];
            if (detail.Deserialize<Dictionary<string, AuthenticationData>>(JsonSerializerOptions) is not { } dictionary) return [];
            return DecryptAll(dictionary);
            IEnumerable<OnlineCachedAuthenticationData> DecryptAll(Dictionary<string, AuthenticationData> dictionary)
            {
                foreach (var (ignore, auth) in dictionary)
                {
                    if (auth.Type != JsonKindValue) continue;
                    if (OnlineCachedAuthenticationData.Decrypt(auth.Encrypted, computerId) is { } decrypted)
                    {
                        yield return decrypted;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            _logger.OnError()?.ZLogError(ex, $"");
            return [];
        }
    }

    /// <summary>
    /// Replaces the "Online" section with the current cache. For example, two cached entries give
    /// {"Online": {"0": {...}, "1": {...}}}, keyed by list position.
    /// </summary>
    private void AddDataToJson(JsonObject json)
    {
        if (json.ContainsKey(JsonProperty))
        {
            json.Remove(JsonProperty);
        }
        var node = JsonSerializer.SerializeToNode(EnumerateData().ToDictionary(x => x.Key, x => x), JsonSerializerOptions);
        json.Add(JsonProperty, node);
        return;

        IEnumerable<AuthenticationData> EnumerateData()
        {
            foreach (var (data, index) in InternalCached.WithIndex())
            {
                if (data is { } did)
                {
                    // Each entry is encrypted for the store's current computer ID, so Load with a
                    // different ID gets nothing back from Decrypt.
                    yield return new AuthenticationData
                    {
                        Key = index.ToString(),
                        Description = did.GetDescription(),
                        Encrypted = did.Encrypt(IdStore.ComputerId.Value),
                        Type = JsonKindValue,
                    };
                }
            }
        }
    }



    /// <summary>
    /// The cache is updated before validation runs. If validation fails, the new entry stays in
    /// InternalCached but is not added to InternalValidated.
    /// </summary>
    private OnlineAuthenticationData? CheckNewAuthData(OnlineCachedAuthenticationData data)
    {
        try
        {
            // ToArray takes a snapshot, so removing items does not change the sequence being
            // enumerated.
            foreach (var same in InternalCached.Where(x => x.IsOverWritable(data)).ToArray())
            {
                InternalCached.Remove(same);
            }
            InternalCached.Add(data);
            var newValidated = data.Validate(IdStore.ComputerId.Value);
            if (!newValidated.Succeed)
            {
                throw new Exception($"認証レスポンス検証失敗");
            }
            foreach (var same in InternalValidated.Where(x => x.IsOverWritable(newValidated)).ToArray())
            {
                InternalValidated.Remove(same);
            }
            InternalValidated.Add(newValidated);
            return newValidated;
        }
        catch (Exception ex)
        {
            _logger.OnError()?.ZLogError(ex, $"オンライン認証検証失敗");
            return null;
        }
    }

    /// <summary>
    /// Same replace-then-validate sequence as CheckNewAuthData, but an entry that is past its
    /// expiry or built for another app version is first renewed through TryExpand. If renewal
    /// fails, the entry is dropped entirely.
    /// </summary>
    private OnlineAuthenticationData? CheckSavedAuthData(OnlineCachedAuthenticationData data)
    {
        try
        {
            // Expiry is checked against local time, and the version against the main assembly
            // version.
            if (data.HasInvalidExpiration(DateTime.Now, out _) ||
                data.HasInvalidVersion(ApplicationInfo.MainAssemblyVersion, out _))
            {
                if (TryExpand(data) is not { } newOne)
                {
                    throw new Exception("有効期限切れ認証延長失敗");
                }

                data = newOne;
            }

            foreach (var same in InternalCached.Where(x => x.IsOverWritable(data)).ToArray())
            {
                InternalCached.Remove(same);
            }
            InternalCached.Add(data);
            var newValidated = data.Validate(IdStore.ComputerId.Value);
            if (!newValidated.Succeed)
            {
                throw new Exception($"認証レスポンス検証失敗");
            }
            foreach (var same in InternalValidated.Where(x => x.IsOverWritable(newValidated)).ToArray())
            {
                InternalValidated.Remove(same);
            }
            InternalValidated.Add(newValidated);
            return newValidated;
        }
        catch (Exception ex)
        {
            _logger.OnError()?.ZLogError(ex, $"オンライン認証検証失敗");
            return null;
        }
    }

    /// <summary>
    /// Rebuilds a request from the expired license's registration data and the editor's current
    /// machine fields. The service call is synchronous, and any failure is logged and returned as
    /// null.
    /// </summary>
    private OnlineCachedAuthenticationData? TryExpand(OnlineCachedAuthenticationData expired)
    {
        try
        {
            var request = new LicenseRequest
            {
                SerialCode = expired.Registration.SerialCode,
                MediaNumber = expired.Registration.MediaNumber ?? "",
                ComputerId = expired.Registration.ComputerId,
                Name = expired.Registration.Decrypted.Name,
                CompanyName = expired.Registration.Decrypted.CompanyName,
                CompanySection = expired.Registration.Decrypted.CompanySection,
                Address = expired.Registration.Decrypted.Address,
                Tel = expired.Registration.Decrypted.Tel,
                Mail = expired.Registration.Decrypted.Mail,
                Shop = expired.Registration.Decrypted.Shop,
                Version = Editor.Version,
                Windows = Editor.Windows,
                Host = Editor.Host,
                WindowsUser = Editor.WindowsUser,
                Memo = Editor.Memo,
            };
            // The renewed license gets a new Guid, like a fresh activation.
            var license = _userHttpService.Expand(request);
            var authenticated = new OnlineCachedAuthenticationData(license, Guid.NewGuid());
            _logger.OnInformation()?.ZLogInformation($"オンライン認証延長成功", new { request, authenticated });
            return authenticated;
        }
        catch (Exception ex)
        {
            _logger.OnWarning()?.ZLogWarning(ex, $"オンライン認証延長失敗");
            return null;
        }
    }


    /// <summary>
    /// On-disk shape of one saved entry. Key is not serialized: it only becomes the dictionary key
    /// under the "Online" section.
    /// </summary>
    private sealed class AuthenticationData
    {
        [JsonIgnore]
        public string Key { get; init; } = "";

        [JsonInclude]
        [JsonPropertyName("type")]
        public required string Type { get; init; }

        [JsonInclude]
        [JsonPropertyName("description")]
        public required string Description { get; init; }

        [JsonInclude]
        [JsonPropertyName("encrypted")]
        public required byte[] Encrypted { get; init; }
    }
}
