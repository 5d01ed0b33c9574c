/*
 * Handles offline license authentication: it builds a license request file from editable identity
 * fields, reads an encrypted response file, checks it against this machine's computer id, and
 * keeps the accepted entries in two paired observable lists. Those entries are stored in a shared
 * JSON data file under the "Offline" property. The constructor wires reactive flags that enable or
 * disable UI commands based on the busy state, editor errors, the mail address, and whether the
 * last request file was created today. Load reads the file and runs each decrypted entry through
 * validation. ReadResponse validates one new entry and then calls Save, which rewrites the file
 * and replaces only the "Offline" section. Commands open a BusyNotifier scope, and that scope
 * turns the busy-gated flags off until the command returns.
 */
using CommunityToolkit.Diagnostics;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Reactive.Bindings.Helpers;
using Reactive.Bindings.Notifiers;
using Cydevex.Extensions.Authentication;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions.Interaction;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Reactive;
using Cydevex.Extensions.Text;
using Cydevex.JukeDoX4.Authentication.Editor;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using ZLogger;

namespace Cydevex.JukeDoX4.Authentication.Offline;

[Disposable]
[Logging]
public sealed partial class OfflineAuthenticator : ICachedAuthenticationDataProvider
{
    private static JsonSerializerOptions JsonSerializerOptions { get; } = new JsonSerializerOptions()
    {
        Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
    };

    /// <summary>
    /// Top-level property of the shared data file that holds this class's entries; AddDataToJson
    /// replaces only this property.
    /// </summary>
    private static string JsonProperty { get; } = "Offline";
    /// <summary>
    /// Written into each entry's "type" field; Load skips any entry whose type differs.
    /// </summary>
    private static string JsonKindValue { get; } = "Offline";

    private readonly AuthenticationOptionOwner _settingManager;
    private readonly ComputerIdStore _computerIdStore;
    private readonly IAuthDialog _authDialog;
    private readonly IMail _mail;
    /// <summary>
    /// Path of the request file from the last successful CreateRequest; it is the input to
    /// CreatedRequestFile.
    /// </summary>
    private readonly ReactivePropertySlim<FilePath?> _lastCreatedRequest;

    /// <summary>
    /// Holds only entries that passed validation, and Save re-encrypts exactly these, so an entry
    /// rejected during Load disappears from the file on the next Save.
    /// </summary>
    public ObservableList<OfflineCachedAuthenticationData> InternalCached { get; } = new();
    public BusyNotifier BusyNotifier { get; } = new();
    public AuthIdStore AuthIdStore { get; }
    public LicenseRequestEditor Editor { get; }
    public ReadOnlyReactivePropertySlim<string> SerialCodeDetail { get; }
    public IReadOnlyReactiveProperty<FilePath?> CreatedRequestFile { get; }
    public IReadOnlyReactiveProperty<string> MailAddress { get; }
    public IReadOnlyReactiveProperty<bool> CanCreateRequest { get; }
    public IReadOnlyReactiveProperty<bool> CanCopyPath { get; }
    public IReadOnlyReactiveProperty<bool> CanCopyAddress { get; }
    public IReadOnlyReactiveProperty<bool> CanExecuteMailer { get; }
    public IReadOnlyReactiveProperty<bool> CanReadResponse { get; }
    public IReadOnlyReactiveProperty<bool> CanDeleteCache { get; }

    /// <summary>
    /// Interface-typed view of InternalValidated, produced by an identity conversion.
    /// </summary>
    public IReadonlyObservableList<IAuthenticationData> Validated { get; }

    private ObservableList<OfflineAuthenticationData> InternalValidated { get; }

    public OfflineAuthenticator(AuthIdStore authIdStore, AuthMiscInformation authMiscInformation, AuthenticationOptionOwner settingManager, ComputerIdStore computerIdStore
        , IAuthDialog authDialog, IMail mail)
    {
        AuthIdStore = authIdStore;
        _lastCreatedRequest = new ReactivePropertySlim<FilePath?>().AddTo(_d);

        InternalValidated = new ObservableList<OfflineAuthenticationData>();
        Validated = InternalValidated.ToConverted(x => x).AddTo(_d);

        // Starts from the stored identity plus environment details; edits stay in the editor and
        // are copied back to AuthIdStore only after a request file is written.
        Editor = new LicenseRequestEditor()
        {
            SerialCode = AuthIdStore.SerialCode,
            MediaNumber = AuthIdStore.MediaNumber,
            ComputerId = AuthIdStore.ComputerId.Value,
            Name = AuthIdStore.Name,
            CompanyName = AuthIdStore.CompanyName,
            CompanySection = AuthIdStore.CompanySection,
            Address = AuthIdStore.Address,
            Tel = AuthIdStore.Tel,
            Mail = AuthIdStore.Mail,
            Shop = AuthIdStore.Shop,
            Version = authMiscInformation.Version,
            Windows = authMiscInformation.Windows,
            Host = authMiscInformation.Host,
            WindowsUser = authMiscInformation.WindowsUser,
        }.AddTo(_d);

        // The initializer copies only the current ComputerId, so later changes in the store are
        // pushed into the editor here.
        AuthIdStore.ComputerId.Subscribe(x => Editor.ComputerId = x).AddTo(_d);

        // Recomputed on each SerialCode change and seeded with the detail of the initial code.
        SerialCodeDetail = Editor.ObserveProperty(x => x.SerialCode).Select(GetDetail).ToReadOnlyReactivePropertySlim(GetDetail(Editor.SerialCode)).AddTo(_d);

        _settingManager = settingManager;
        _computerIdStore = computerIdStore;
        _authDialog = authDialog;
        _mail = mail;

        // The setting is read once here; nothing in this class updates the address afterwards.
        MailAddress = new ReactivePropertySlim<string>(_settingManager.CurrentValue.OfflineAuthAddress).AddTo(_d);

        // Each minute the interval ticks and CombineLatest re-emits the latest path, so
        // CheckRequestFile runs again and drops the file once the day changes. CombineLatest emits
        // only after the first tick, so until then the seed value stands. Example: a request
        // written at 23:58 is reported until a tick after midnight finds a creation date other
        // than today.
        CreatedRequestFile = Observable.Interval(TimeSpan.FromMinutes(1))
            .CombineLatest(_lastCreatedRequest, (l, c) => c)
            .Select(CheckRequestFile)
            .ToReadOnlyReactivePropertySlim(CheckRequestFile(_lastCreatedRequest.Value))
            .AddTo(_d);

        // True while no process scope from BusyNotifier is open.
        var isEmptyBusyNotifier = BusyNotifier
            .Select(x => !x)
            .ToReadOnlyReactivePropertySlim(!BusyNotifier.IsBusy)
            .AddTo(_d);

        var isEmptyErrors = Editor.CreateErrors
            .Select(x => x.IsEmpty())
            .ToReadOnlyReactivePropertySlim(Editor.CreateErrors.Value.IsEmpty())
            ;

        // True only when nothing is busy and the editor reports no creation errors; false until
        // both sources have a value.
        CanCreateRequest = new[]
        {
            isEmptyBusyNotifier,
            isEmptyErrors,
        }.CombineLatestValuesAreAllTrue().ToReadOnlyReactivePropertySlim(false).AddTo(_d);

        // File existence is checked when CreatedRequestFile emits, not each time the flag is read.
        CanCopyPath = CreatedRequestFile.Select(x => x is {} isValid && isValid.Exists())
            .ToReadOnlyReactivePropertySlim(false).AddTo(_d);
        CanCopyAddress = MailAddress.Select(x => x.IsNotNullOrWhiteSpace()).ToReadOnlyReactivePropertySlim(false).AddTo(_d);
        CanExecuteMailer = MailAddress.Select(x => x.IsNotNullOrWhiteSpace()).ToReadOnlyReactivePropertySlim(false).AddTo(_d);
        // Reading responses and deleting the cache depend on the busy state alone.
        CanReadResponse = isEmptyBusyNotifier.ToReadOnlyReactivePropertySlim(false).AddTo(_d);
        CanDeleteCache = isEmptyBusyNotifier.ToReadOnlyReactivePropertySlim(false).AddTo(_d);

        return;

        // Turns a serial code into the status message shown to the user.
        string GetDetail(string serialCode)
        {
            try
            {
                // Only 24-character strings are decoded; null or any other length gets the format
                // message without decoding.
                if (serialCode is not {} || serialCode.Length is not 24)
                    return "シリアルコードの形式が正しくありません。";
                var sc = SerialCode.FromBase64(serialCode);
                return sc.HashMatch
                    ? $"正式なシリアルコードであることが確認できました。製品グレード {sc.GradeName} 発行日 {sc.Time.Date:yyyy-M-d}"
                    : "シリアルコードの検証に失敗しました。";
            }
            catch (Exception e)
            {
                // A decode failure shows its exception message as the detail instead of
                // propagating.
                return e.Message;
            }
        }
    }


    /// <summary>
    /// Does nothing when the file is missing or unreadable. Entries go through CheckSavedAuthData
    /// in file order, so a later entry can replace an earlier one that IsOverWritable matches.
    /// </summary>
    public void Load()
    {
        if (ReadJson() is {} json)
        {
            foreach (var authData in Load(json))
            {
                CheckSavedAuthData(authData);
            }
        }
    }

    public void Save()
    {
        // Starting from the existing file keeps sections other than "Offline"; if ReadJson fails,
        // a new object is written and those sections are lost.
        var json = ReadJson() ?? new JsonObject();
        AddDataToJson(json);
        try
        {
            var path = _settingManager.CurrentValue.DataFile.Path.AsFilePath();
            path.EnsureParentDirectoryExists();

            var filePath = path.GetWritePathOrThrow();

            // FileMode.Create truncates an existing file before the JSON is written.
            using var s = File.Open(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
            using var w = new Utf8JsonWriter(s, new()
            {
                Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            });
            json.WriteTo(w, JsonSerializerOptions);
        }
        catch (Exception e)
        {
            // Logged and then rethrown, so callers such as ReadResponse see the failure.
            _logger.OnError()?.ZLogError(e, $"オフライン認証情報保存失敗");
            throw;
        }
    }

    public void CreateRequest()
    {
        // The gate is checked again because the method can be called without going through the
        // command binding.
        if (!CanCreateRequest.Value)
            return;
        // While this scope is open, CanCreateRequest, CanReadResponse and CanDeleteCache are
        // false; disposal at method exit restores them.
        using var processScope = BusyNotifier.ProcessStart();
        {
            if (Editor.CreateErrors.Value.Any())
                return;

            // Encoded before the dialog opens, so the bytes reflect the editor at this moment.
            var data = OfflineAuthRequest.Encode(Editor.Request.Value);
            // A cancelled or invalid dialog result writes nothing and leaves AuthIdStore
            // unchanged.
            if (_authDialog.SaveOfflineRequestDialog() is { IsValid: true } options)
            {
                File.WriteAllBytes(options.GetWritePathOrThrow(), data);
                // Feeds CreatedRequestFile through CombineLatest; it is re-evaluated at once only
                // if the interval has already ticked.
                _lastCreatedRequest.Value = options;

                // Edited values are persisted only after the file is written; ComputerId is not
                // copied back because the editor follows the store.
                AuthIdStore.SerialCode = Editor.SerialCode;
                AuthIdStore.MediaNumber = Editor.MediaNumber;
                AuthIdStore.Name = Editor.Name;
                AuthIdStore.CompanyName = Editor.CompanyName;
                AuthIdStore.CompanySection = Editor.CompanySection;
                AuthIdStore.Address = Editor.Address;
                AuthIdStore.Tel = Editor.Tel;
                AuthIdStore.Mail = Editor.Mail;
                AuthIdStore.Shop = Editor.Shop;

                AuthIdStore.Save();
            }
        }
    }

    public void ReadResponse()
    {
        if (!CanReadResponse.Value)
            return;
        using var processScope = BusyNotifier.ProcessStart();
        {
            // A result without a value means the dialog was dismissed, and nothing else happens.
            var filePath = _authDialog.ShowOfflineResponse();

            if (filePath.HasValue)
            {
                // A missing file and a decryption failure both produce this same message.
                if (ReadResponse(filePath.Value) is not { } response)
                {
                    _authDialog.ShowResult(false, ["認証情報を読み取ることができませんでした。"]);
                    return;
                }

                var authData = new OfflineCachedAuthenticationData(response);
                if (CheckNewAuthData(authData) is { } newData)
                {
                    // Saving happens before the result is shown, so if Save throws the exception
                    // propagates and no result dialog appears.
                    Save();
                    // A response that passed validation can still carry Succeed false together
                    // with its errors.
                    _authDialog.ShowResult(newData.Succeed, newData.Errors);
                }
                else
                {
                    _authDialog.ShowResult(false, ["認証情報を読み取ることができませんでした。"]);
                }
            }
        }
    }

    public void ExecuteMailer()
    {
        _mail.SendMail(MailAddress.Value, "JukeDoX4オフライン認証", "オフライン認証請求ファイルが添付されているか確認してください。");
    }


    /// <summary>
    /// Rejects an expired or non-validating response. Otherwise it removes existing entries that
    /// IsOverWritable matches and adds the new one to both lists, keeping the cached and validated
    /// lists in step. Any exception is logged and yields null.
    /// </summary>
    private OfflineAuthenticationData? CheckNewAuthData(OfflineCachedAuthenticationData data)
    {
        try
        {
            // Compared as local wall-clock times; a license whose expiration is already past is
            // rejected before decryption checks.
            if (data.Response.License.Expiration.LocalDateTime < DateTimeOffset.Now.LocalDateTime)
                return null;

            if (data.Validate(AuthIdStore.ComputerId.Value) is not { } validate)
                return null;

            // ToArray takes a snapshot so entries can be removed from InternalCached while the
            // matches are iterated.
            foreach (var pair in InternalCached.Where(x => x.IsOverWritable(data)).ToArray())
            {
                InternalCached.Remove(pair);
            }
            InternalCached.Add(data);

            foreach (var pair in InternalValidated!.Where(x => x.IsOverWritable(validate)).ToArray())
            {
                InternalValidated.Remove(pair);
            }
            InternalValidated.Add(validate);
            return validate;
        }
        catch (Exception e)
        {
            _logger.OnError()?.ZLogError(e, $"オフライン認証検証失敗");
            return null;
        }
    }

    /// <summary>
    /// Same steps as CheckNewAuthData, applied to entries decrypted from the data file during Load.
    /// </summary>
    private OfflineAuthenticationData? CheckSavedAuthData(OfflineCachedAuthenticationData data)
    {
        try
        {
            if (data.Response.License.Expiration.LocalDateTime < DateTimeOffset.Now.LocalDateTime)
                return null;
            
            if (data.Validate(AuthIdStore.ComputerId.Value) is not { } validate)
                return null;

            foreach (var pair in InternalCached.Where(x => x.IsOverWritable(data)).ToArray())
            {
                InternalCached.Remove(pair);
            }
            InternalCached.Add(data);

            foreach (var pair in InternalValidated!.Where(x => x.IsOverWritable(validate)).ToArray())
            {
                InternalValidated.Remove(pair);
            }
            InternalValidated.Add(validate);
            return validate;
        }
        catch (Exception e)
        {
            _logger.OnError()?.ZLogError(e, $"オフライン認証検証失敗");
            return null;
        }
    }

    /// <summary>
    /// Returns null for a missing file or any read or decryption error. Decryption uses the current
    /// computer id from AuthIdStore.
    /// </summary>
    private OfflineAuthResponse? ReadResponse(FilePath filePath)
    {
        if (filePath.NotExists())
            return null;

        try
        {
            var computerId = AuthIdStore.ComputerId.Value;
            return OfflineAuthResponse.Decrypt(File.ReadAllBytes(filePath.GetReadPathOrThrow()), computerId);
        }
        catch (Exception e)
        {
            _logger.OnError()?.ZLogError(e, $"{e.Message}");
            return null;
        }
    }

    /// <summary>
    /// Returns the path only when it is valid and the file's local creation date is today; for
    /// example, a file created yesterday yields null, which makes CanCopyPath false.
    /// </summary>
    private FilePath? CheckRequestFile(FilePath? filePath)
    {
        if (filePath is not { IsValid: true } path)
            return null;

        // For a file that no longer exists, GetCreationTime returns a fixed placeholder time
        // instead of throwing; it never matches today, so the result is null.
        var createTime = File.GetCreationTime(path.GetReadPathOrThrow());
        return createTime.Date != DateTime.Today.Date
            ? null
            : path;
    }

    /// <summary>
    /// Returns null when no path is configured, the file is absent, the content parses to JSON
    /// null, or parsing fails. AsObject throws for a non-object root, and that is caught here as
    /// well.
    /// </summary>
    private JsonObject? ReadJson()
    {
        try
        {
            if (_settingManager.CurrentValue.DataFile.Path is {} path)
            {
                if (File.Exists(path))
                {
                    using var readStream = File.OpenRead(path);
                    return JsonNode.Parse(readStream)?.AsObject();
                }
            }

            return null;
        }
        catch (Exception e)
        {
            _logger.OnError()?.ZLogError(e, $"認証情報ファイル読み込みエラー");
            return null;
        }
    }

    /// <summary>
    /// WithIndex is an iterator, so decryption runs while the caller enumerates, after this method
    /// has returned. The catch here covers only the lookup and deserialization.
    /// </summary>
    public IEnumerable<OfflineCachedAuthenticationData> Load(JsonObject json)
    {
        try
        {
            if (!json.TryGetPropertyValue(JsonProperty, out var jsonNode))
                return Array.Empty<OfflineCachedAuthenticationData>();
            if (jsonNode is not JsonObject jsonObject)
                return Array.Empty<OfflineCachedAuthenticationData>();
            // Dictionary keys are discarded; only the entry values matter when loading.
            if (jsonObject.Deserialize<Dictionary<string, AuthenticationData>>(JsonSerializerOptions) is not {} ds)
                return Array.Empty<OfflineCachedAuthenticationData>();

            return WithIndex(ds);
            IEnumerable<OfflineCachedAuthenticationData> WithIndex(Dictionary<string, AuthenticationData> dictionary)
            {
                foreach (var (_, value) in dictionary)
                {
                    if (value.Type == JsonKindValue)
                    {
                        // Entries that decrypt to null under the current computer id are skipped
                        // silently.
                        if (OfflineCachedAuthenticationData.Decrypt(value.Encrypted, AuthIdStore.ComputerId.Value) is { } ad)
                        {
                            yield return ad;
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            _logger.OnError()?.ZLogError(e, $"");
            return Array.Empty<OfflineCachedAuthenticationData>();
        }
    }

    private void AddDataToJson(JsonObject json)
    {
        // The whole section is replaced, so entries no longer in InternalCached are dropped from
        // the file.
        if (json.ContainsKey(JsonProperty))
            json.Remove(JsonProperty);

        // Keys are list positions as strings; three cached entries, for example, are written as
        // "0", "1" and "2", so ToDictionary never sees duplicates.
        var node = JsonSerializer.SerializeToNode(DataWithIndex().ToDictionary(x => x.Key), JsonSerializerOptions);
        json.Add(JsonProperty, node);

        return;

        IEnumerable<AuthenticationData> DataWithIndex()
        {
            foreach (var (cached, i) in InternalCached.WithIndex())
            {
                // A null entry is skipped but still uses up its index, so keys can have gaps.
                if (cached is {} c)
                    yield return new AuthenticationData()
                    {
                        Key = i.ToString(),
                        Description = c.GetDescription(),
                        Encrypted = c.Encrypt(AuthIdStore.ComputerId.Value),
                        Type = JsonKindValue,
                    };
            }
        }
    }

    /// <summary>
    /// Serialized shape of one stored entry; System.Text.Json writes the Encrypted byte array as a
    /// Base64 string.
    /// </summary>
    private sealed class AuthenticationData
    {
        [JsonInclude, JsonPropertyName("type")]
        public required string Type { get; init; }

        [JsonInclude, JsonPropertyName("description")]
        public required string Description { get; init; }

        [JsonInclude, JsonPropertyName("encrypted")]
        public required byte[] Encrypted { get; init; }

        /// <summary>
        /// Excluded from JSON; it only supplies the dictionary key when saving.
        /// </summary>
        [JsonIgnore]
        public string Key { get; init; } = "";

        public AuthenticationData()
        {
        }
    }
}
