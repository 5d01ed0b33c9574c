/*
 * Exercises licence handling against a local LicenseServerStandIn and a private temp folder:
 * online activation, saving and reloading the caches, offline request and response files, computer
 * id derivation, and per-licence validation. xUnit makes a fresh instance for each test, so the
 * constructor builds, in this order, the option owner over a JSON settings file, the computer id
 * store over a fake hardware provider, the auth id store that depends on it, and the HTTP service
 * aimed at the server. Dispose stops the server and deletes the folder. Every authenticator comes
 * from NewOnline or NewOffline and shares those stores, so a second instance can Load what a first
 * one Saved.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions.Diagnostics;
using Cydevex.Extensions.Interaction;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Location;
using Cydevex.Extensions.Options;
using Cydevex.JukeDoX4.Authentication;
using Cydevex.JukeDoX4.Authentication.HTTP;
using Cydevex.JukeDoX4.Authentication.Offline;
using Cydevex.JukeDoX4.Authentication.Online;
using Cydevex.JukeDoX4.Authentication.Types;
using LicenseServer;
using MessagePack;

namespace JukeDoX4.Tests.Auth;

/// <summary>
/// Yields one SystemProductUuid hardware id per source string, in argument order, each holding the
/// base64 SHA-256 of the string's UTF-8 bytes, so the same source text always gives the same
/// hardware id.
/// </summary>
internal sealed class OneMachine(params string[] sources) : IHardwareIdProvider
{
    public IReadonlyObservableList<HardwareId> Values { get; } = new ObservableList<HardwareId>(sources.Select(s =>
        new HardwareId(HardwareIdKind.SystemProductUuid, Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(s))))));
}

/// <summary>
/// Replaces the user dialog: it never picks a save path, hands back the configured Response file,
/// and records every result shown, so tests can assert on outcomes without any UI.
/// </summary>
internal sealed class RecordingAuthDialog : IAuthDialog
{
    public FilePath? Response { get; init; }
    public int SaveRequests { get; private set; }
    public List<(bool Success, IReadOnlyList<string> Errors)> Results { get; } = new();

    /// <summary>
    /// Returning null stands for "no file chosen"; the counter lets a test see whether
    /// CreateRequest got as far as asking for a path.
    /// </summary>
    public FilePath? SaveOfflineRequestDialog()
    {
        SaveRequests++;
        return null;
    }

    public FilePath? ShowOfflineResponse() => Response;
    public void ShowResult(bool success, IReadOnlyList<string> errors) => Results.Add((success, errors));
}

/// <summary>
/// Sends requests without adding any headers.
/// </summary>
internal sealed class NoHeaders : ISecurity
{
    public void SetHeaders(HttpRequestMessage requestMessage) { }
}

/// <summary>
/// Drops every mail.
/// </summary>
internal sealed class NoMail : IMail
{
    public void SendMail(string sendTo, string subject, string body) { }
}

public sealed class LicenceTests : IDisposable
{
    /// <summary>
    /// Each instance gets its own temp folder, so tests never share settings or cache files;
    /// Dispose deletes it recursively.
    /// </summary>
    private readonly string _dir = Directory.CreateTempSubdirectory("auth031-").FullName;
    private readonly LicenseServerStandIn _server = new();
    private readonly AuthenticationOptionOwner _option;
    private readonly ComputerIdStore _computerIds;
    private readonly AuthIdStore _authIds;
    /// <summary>
    /// Version comes from the main assembly and is the version every licence built below is checked
    /// against; the other fields are fixed text.
    /// </summary>
    private readonly AuthMiscInformation _misc = new()
    {
        Version = ApplicationInfo.MainAssemblyVersion!, Windows = "Windows", Host = "host", WindowsUser = "user"
    };
    private readonly UserActionHttpService _http;

    public LicenceTests()
    {
        // The settings, data file and cache all point into the temp folder, so the tests touch no
        // real user data.
        _option = new AuthenticationOptionOwner(new JsonSettingRegistry(Path.Combine(_dir, "setting.json"), new JsonSerializerOptions()))
        {
            DataFile = new SpecialPath(Path.Combine(_dir, "auth.json")),
            // The cache's folder doesn't exist yet, as on the first start.
            ComputerIdCache = new SpecialPath(Path.Combine(_dir, "cache", "computer-id-cache.json")),
        };
        // The auth id store takes the computer id store, so the computer id store has to be built
        // first.
        _computerIds = new ComputerIdStore(_option, new OneMachine("machine"));
        _authIds = new AuthIdStore(_option, _computerIds);
        // Relative request paths resolve against BaseAddress, so every call from _http reaches the
        // local server.
        _http = new UserActionHttpService(new HttpClient { BaseAddress = _server.Address }, new NoHeaders());
    }

    public void Dispose()
    {
        _server.Dispose();
        Directory.Delete(_dir, true);
    }

    private string ComputerId => _computerIds.ComputerId.Value;

    /// <summary>
    /// Falls back to a fresh RecordingAuthDialog when the test doesn't need to inspect the dialog.
    /// </summary>
    private OnlineAuthenticator NewOnline(IAuthDialog? dialog = null) => new(_authIds, _misc, _option, _http, dialog ?? new RecordingAuthDialog());

    private OfflineAuthenticator NewOffline(IAuthDialog? dialog = null) => new(_authIds, _misc, _option, _computerIds, dialog ?? new RecordingAuthDialog(), new NoMail());

    /// <summary>
    /// Builds a licence for the given computer, expiry and version, with fixed serial text, an
    /// empty media number and a recording-enabled grade whose name is checked after a round trip; a
    /// null version is allowed.
    /// </summary>
    private License3 LicenceFor(string computerId, DateTimeOffset expiration, Version? version) => new()
    {
        SerialCode = "serial", MediaNumber = "", ComputerId = computerId, Expiration = expiration, Version = version,
        Grade = new Grade { Name = "テスト", FunctionRecording = true },
    };

    [Fact]
    public async Task Online_activation_is_refused_by_the_stand_in_and_the_grade_stays_free()
    {
        var request = new LicenseRequest { ComputerId = ComputerId, Mail = "user@example.com", Version = _misc.Version };

        // ThrowsAnyAsync accepts any exception type; the next check pins the message to
        // LicenseServerStandIn.Refusal, so the server's refusal text reaches the caller unchanged.
        var refused = await Assert.ThrowsAnyAsync<Exception>(() => _http.ActivateAsync(request));

        Assert.Equal(LicenseServerStandIn.Refusal, refused.Message);
        using var online = NewOnline();
        using var offline = NewOffline();
        // With nothing cached in either authenticator, nothing validates and the grade is the
        // shared Grade.Free instance (Assert.Same checks identity, not equality).
        using var authenticator = new Authenticator([online, offline], _option);
        Assert.Empty(authenticator.Validated);
        Assert.Same(Grade.Free, authenticator.ProductGrade.Value);
    }

    [Fact]
    public void An_expired_cached_licence_is_dropped_at_load_when_the_stand_in_refuses_its_renewal()
    {
        // The first authenticator writes an entry that expired two days ago and is disposed; the
        // second one reads it back from the same DataFile.
        using (var first = NewOnline())
        {
            first.InternalCached.Add(new OnlineCachedAuthenticationData(LicenceFor(ComputerId, DateTimeOffset.Now.AddDays(-2), _misc.Version), Guid.NewGuid()));
            first.Save();
        }

        using var online = NewOnline();
        // After the refused renewal, Load must leave both the cached and the validated lists
        // empty.
        online.Load();

        Assert.Empty(online.InternalCached);
        Assert.Empty(online.Validated);
        using var authenticator = new Authenticator([online], _option);
        Assert.Same(Grade.Free, authenticator.ProductGrade.Value);
    }

    [Fact]
    public void An_offline_response_that_cannot_be_verified_never_validates()
    {
        // A file shaped like a cached licence for this computer, encrypted with its computer id.
        var licence = LicenceFor(ComputerId, DateTimeOffset.Now.AddYears(1), _misc.Version);
        var file = Path.Combine(_dir, "response.ofa");
        // The response carries a valid-looking licence with an empty second argument and is
        // encrypted with this computer's id, so only verification can reject it.
        File.WriteAllBytes(file, new OfflineCachedAuthenticationData(new OfflineAuthResponse(licence, [])).Encrypt(ComputerId));
        var dialog = new RecordingAuthDialog { Response = file.AsFilePath() };
        using var offline = NewOffline(dialog);

        offline.ReadResponse();

        // Single also checks that ReadResponse reported exactly one result.
        var result = Assert.Single(dialog.Results);
        Assert.False(result.Success);
        Assert.Empty(offline.InternalCached);
        using var authenticator = new Authenticator([offline], _option);
        Assert.Same(Grade.Free, authenticator.ProductGrade.Value);
    }

    [Fact]
    public void A_cached_offline_entry_is_verified_again_at_load_and_dropped()
    {
        var licence = LicenceFor(ComputerId, DateTimeOffset.Now.AddYears(1), _misc.Version);
        using (var first = NewOffline())
        {
            // The entry is added straight to InternalCached, skipping any check, so only the check
            // made on Load can remove it.
            first.InternalCached.Add(new OfflineCachedAuthenticationData(new OfflineAuthResponse(licence, [1, 2, 3])));
            first.Save();
        }

        using var offline = NewOffline();
        offline.Load();

        Assert.Empty(offline.InternalCached);
        Assert.Empty(offline.Validated);
    }

    [Fact]
    public void Cached_online_data_round_trips_only_under_the_same_computer_id()
    {
        // The entry is expired and has no version; that doesn't matter here, because only the
        // encryption round trip is tested.
        var cached = new OnlineCachedAuthenticationData(LicenceFor(ComputerId, DateTimeOffset.Now.AddDays(-1), null), Guid.NewGuid());

        var encrypted = cached.Encrypt(ComputerId);

        var decrypted = OnlineCachedAuthenticationData.Decrypt(encrypted, ComputerId);
        Assert.NotNull(decrypted);
        Assert.Equal(cached.Guid, decrypted.Guid);
        Assert.Equal(cached.Registration.ComputerId, decrypted.Registration.ComputerId);
        Assert.Equal(cached.Registration.Expiration, decrypted.Registration.Expiration);
        Assert.Equal("テスト", decrypted.Registration.Grade.Name);
        // Decrypting under another computer id yields null rather than throwing.
        Assert.Null(OnlineCachedAuthenticationData.Decrypt(encrypted, new string('0', 32)));
    }

    [Fact]
    public void An_offline_request_file_holds_the_editor_request()
    {
        var request = new LicenseRequest
        {
            SerialCode = "serial", ComputerId = ComputerId, Name = "名前", Mail = "user@example.com", Version = _misc.Version, Memo = "",
        };

        // Encode produces MessagePack bytes; decoding them with the plain serializer and comparing
        // relies on LicenseRequest's value equality.
        var decoded = MessagePackSerializer.Deserialize<LicenseRequest>(OfflineAuthRequest.Encode(request));

        Assert.Equal(request, decoded);
    }

    [Fact]
    public void No_offline_request_is_written_while_the_editor_has_errors()
    {
        var dialog = new RecordingAuthDialog();
        using var offline = NewOffline(dialog);
        // A serial this short makes the editor report errors, so CreateRequest has to stop before
        // it opens the save dialog.
        offline.Editor.SerialCode = "too short";

        offline.CreateRequest();

        Assert.NotEmpty(offline.Editor.CreateErrors.Value);
        Assert.Equal(0, dialog.SaveRequests);
    }

    [Fact]
    public void The_computer_id_is_the_first_16_hash_bytes_and_the_chosen_hardware_id_is_kept()
    {
        // Worked case: the expected id is the first 16 bytes of SHA-256 over the raw UTF-8 text
        // "machine", written by ToHexString as 32 upper-case hex digits.
        var expected = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes("machine"))[..16]);
        Assert.Equal(expected, ComputerId);

        // The chosen hardware id is stored through the shared option, so a new store that sees
        // both sources picks "second" even though "machine" is listed first.
        _computerIds.HardwareId.Value = new OneMachine("second").Values[0];
        using var again = new ComputerIdStore(_option, new OneMachine("machine", "second"));

        Assert.Equal(Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes("second"))[..16]), again.ComputerId.Value);
    }

    [Fact]
    public void Online_validation_rejects_another_computer_another_version_and_an_expired_licence()
    {
        var current = _misc.Version;
        // Each licence breaks exactly one rule: a foreign 32-character computer id, the next major
        // version, or an expiry one day ago. Each must fail with exactly one error and give no
        // grade.
        var otherComputer = new OnlineCachedAuthenticationData(LicenceFor(new string('0', 32), DateTimeOffset.Now.AddDays(1), current), Guid.NewGuid());
        var otherVersion = new OnlineCachedAuthenticationData(LicenceFor(ComputerId, DateTimeOffset.Now.AddDays(1), new Version(current.Major + 1, 0)), Guid.NewGuid());
        var expired = new OnlineCachedAuthenticationData(LicenceFor(ComputerId, DateTimeOffset.Now.AddDays(-1), current), Guid.NewGuid());

        foreach (var cached in new[] { otherComputer, otherVersion, expired })
        {
            var validated = cached.Validate(ComputerId);
            Assert.False(validated.Succeed);
            Assert.Single(validated.Errors);
            Assert.Null(validated.GetGrade());
        }
    }

    [Fact]
    public void Offline_validation_rejects_another_computer_another_version_and_an_expired_licence()
    {
        var current = _misc.Version;
        // Wraps a licence in an offline response with an empty second argument.
        OfflineCachedAuthenticationData Cached(License3 licence) => new(new OfflineAuthResponse(licence, []));

        foreach (var cached in new[]
                 {
                     Cached(LicenceFor(new string('0', 32), DateTimeOffset.Now.AddDays(1), current)),
                     Cached(LicenceFor(ComputerId, DateTimeOffset.Now.AddDays(1), new Version(current.Major, current.Minor + 1))),
                     Cached(LicenceFor(ComputerId, DateTimeOffset.Now.AddDays(-1), current)),
                 })
        {
            var validated = cached.Validate(ComputerId);
            Assert.False(validated.Succeed);
            Assert.Single(validated.Errors);
            Assert.Null(validated.GetGrade());
        }
    }
}
