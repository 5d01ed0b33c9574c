/*
 * Merges the validated authentication data of several providers into one observable list, keeps
 * one entry selected, and derives the product grade and two display texts from that selection
 * through reactive properties. Changes to each provider's collection are mirrored into the
 * combined list. Adds and removes also re-run the selection choice: keep the current entry if it
 * is still present, else take the entry whose Guid is stored in the data file, else take the first
 * succeeded entry. Save writes the selected entry's Guid into that JSON file, and ReadJson reads
 * the file back. Subscriptions and properties are registered with _d.
 */
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Extensions.Logging;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Authentication;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Logging;
using Cydevex.JukeDoX4.Authentication.Types;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using ZLogger;

namespace Cydevex.JukeDoX4.Authentication;

[Logging("StaticLogger", "_logger")]
[Disposable("_d")]
public sealed partial class Authenticator : IProductGradeProvider<Grade>
{
    /// <summary>
    /// Relaxed escaping leaves non-ASCII characters unescaped in the saved JSON.
    /// </summary>
    private static readonly JsonSerializerOptions JsonSerializerOptions = new()
    {
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
    };

    /// <summary>
    /// Key in the data file's top-level object that holds the Guid of the saved selection; Save
    /// keeps any other keys.
    /// </summary>
    private const string JsonPropertyName = "Current";
    private readonly AuthenticationOptionOwner _settingManager;

    public Authenticator(
        IReadOnlyList<IAuthenticationDataProvider> authenticationDataProviders,
        AuthenticationOptionOwner settingManager)
    {
        _settingManager = settingManager;
        InternalValidated = [];
        // Selected must exist before the derived properties below, which select from it; it stays
        // null until the end of the constructor.
        Selected = new ReactivePropertySlim<IAuthenticationData?>().AddTo(_d);

        // Seeded with the grade of the selection at this point, which is null, so the grade starts
        // as Free.
        ProductGrade = Selected.Select(ToGrade)
            .ToReadOnlyReactivePropertySlim(ToGrade(Selected.Value))
            .AddTo(_d);
        ValidatedDescription = Selected.Select(ToDescription)
            .ToReadOnlyReactivePropertySlim(ToDescription(Selected.Value)!)
            .AddTo(_d);
        // Chained off ProductGrade rather than Selected, so it follows grade changes.
        GradeDescription = ProductGrade.Select(ToGradeDescription)
            .ToReadOnlyReactivePropertySlim(ToGradeDescription(ProductGrade.Value)!)
            .AddTo(_d);
        foreach (var authenticationDataProvider in authenticationDataProviders)
        {
            // Items already present are copied before subscribing, so the combined list starts
            // complete.
            foreach (var validated in authenticationDataProvider.Validated)
                InternalValidated.Add(validated);

            authenticationDataProvider.Validated.CollectionChangedAsObservable()
                .Subscribe(args =>
                {
                    switch (args.Action)
                    {
                        case NotifyCollectionChangedAction.Add:
                            if (args.NewItems is null)
                                break;
                            foreach (var validated in args.NewItems.OfType<IAuthenticationData>())
                            {
                                InternalValidated.Add(validated);
                                // Selection runs again for each added item, but it keeps a current
                                // selection that is still in the list. An add therefore changes
                                // Selected only when nothing valid was selected.
                                Selected.Value = GetInitialValidatedAuthData(Validated);
                            }

                            break;
                        case NotifyCollectionChangedAction.Remove:
                            if (args.OldItems is null)
                                break;
                            foreach (var validated in args.OldItems.OfType<IAuthenticationData>())
                            {
                                InternalValidated.Remove(validated);
                                // If the removed item was the selected one, the fallback picks the
                                // stored Guid or the first succeeded entry, or null if neither
                                // exists.
                                Selected.Value = GetInitialValidatedAuthData(Validated);
                            }

                            break;
                        // Unlike Add and Remove, this case and Reset update the list without
                        // re-running the selection.
                        case NotifyCollectionChangedAction.Replace:
                            if (args.OldItems is not null)
                                foreach (var validated in args.OldItems.OfType<IAuthenticationData>())
                                    InternalValidated.Remove(validated);
                            if (args.NewItems is not null)
                                foreach (var validated in args.NewItems.OfType<IAuthenticationData>())
                                    InternalValidated.Add(validated);
                            break;
                        case NotifyCollectionChangedAction.Reset:
                            InternalValidated.Clear();
                            // Rebuilds from every provider, not only the one that reset, because
                            // the combined list does not record which provider each item came
                            // from.
                            foreach (var authDataProvider in authenticationDataProviders)
                            {
                                foreach (var validated in authDataProvider.Validated)
                                    InternalValidated.Add(validated);
                            }

                            break;
                        case NotifyCollectionChangedAction.Move:
                        default:
                            break;
                    }
                })
                .AddTo(_d);
        }

        // Chooses the first selection after all providers' items are copied. Because Selected is
        // still null, this goes straight to the file lookup or the first succeeded entry.
        Selected.Value = GetInitialValidatedAuthData(Validated);
    }

    private ObservableList<IAuthenticationData> InternalValidated { get; }
    public IReadonlyObservableList<IAuthenticationData> Validated => InternalValidated;

    public ReactivePropertySlim<IAuthenticationData?> Selected { get; }
    public IReadOnlyReactiveProperty<string?> ValidatedDescription { get; }
    public IReadOnlyReactiveProperty<string?> GradeDescription { get; }

    public IReadOnlyReactiveProperty<Grade> ProductGrade { get; set; }

    /// <summary>
    /// Null data, data without a readable grade, and exceptions from GetGrade all map to Grade.Free
    /// after logging, so this never throws.
    /// </summary>
    private Grade ToGrade(IAuthenticationData? value)
    {
        if (value is null)
        {
            _logger.OnInformation()?.ZLogInformation($"認証情報無し。フリー版に設定。");
            return Grade.Free;
        }

        try
        {
            if (value.GetGrade() is Grade g)
            {
                _logger.OnInformation()?.ZLogInformation($"認証成功。", g);
                return g;
            }

            _logger.OnWarning()?.ZLogWarning($"認証情報から製品グレードが読み取れませんでした。", value);
            return Grade.Free;
        }
        catch (Exception e)
        {
            _logger.OnError()?.ZLogError(e, $"認証情報から製品グレードが読み取れませんでした。", value);
            return Grade.Free;
        }
    }

    private string? ToDescription(IAuthenticationData? value)
    {
        if (value is null)
            return "未認証";

        return value.GetActiveState();
    }

    /// <summary>
    /// Joins one "name : status" line per function with CRLF; value is treated as non-null.
    /// </summary>
    private string? ToGradeDescription(Grade? value)
        => value!.Functions.Select(x => $"{x.DisplayName} : {x.Status}").JoinString("\r\n");

    /// <summary>
    /// Example: the selected entry A is removed, and the file holds the Guid of entry B, which is
    /// still in data, so B is returned. With no match in the file, the first entry with Succeed is
    /// returned, or null if there is none.
    /// </summary>
    private IAuthenticationData? GetInitialValidatedAuthData(IReadonlyObservableList<IAuthenticationData> data)
    {
        var selected = Selected.Value;
        if (selected is not null && data.Contains(selected))
            return selected;

        // A missing or unreadable file, a missing key, a null value or a value that is not a Guid
        // all skip to the Succeed fallback.
        if (ReadJson() is { } jsonObject &&
            jsonObject.ContainsKey(JsonPropertyName) &&
            jsonObject.TryGetPropertyValue(JsonPropertyName, out var n) &&
            n?.AsValue() is { } v &&
            v.TryGetValue(out Guid guid))
        {
            if (data.FirstOrDefault(x => x.Guid.Equals(guid)) is { } validDataFromJson)
                return validDataFromJson;
        }

        return data.FirstOrDefault(x => x.Succeed);
    }

    /// <summary>
    /// Does nothing when no entry is selected. Otherwise it rewrites the file with Current set to
    /// the selected Guid, then logs and rethrows any failure.
    /// </summary>
    public void Save()
    {
        var data = Selected.Value;
        if (data is null)
            return;
        try
        {
            var obj = ReadJson() ?? new JsonObject();
            // Removed first because JsonObject.Add throws on a duplicate key.
            if (obj.ContainsKey(JsonPropertyName))
                obj.Remove(JsonPropertyName);
            var jsonValue = JsonValue.Create(data.Guid)!;
            obj.Add(JsonPropertyName, jsonValue);
            var path = _settingManager.CurrentValue.DataFile.Path.AsFilePath();
            path.EnsureParentDirectoryExists();
            // FileMode.Create truncates an existing file, so the rewritten object replaces the old
            // contents whole.
            using var fs = File.Open(path.GetWritePathOrThrow(), FileMode.Create, FileAccess.ReadWrite,
                FileShare.ReadWrite);
            using var sw = new Utf8JsonWriter(fs,
                new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
            obj.WriteTo(sw, JsonSerializerOptions);
        }
        catch (Exception e)
        {
            _logger.OnError()?.ZLogError(e, $"認証情報ファイル保存失敗");
            throw;
        }
    }

    /// <summary>
    /// Returns null when there is no path or no file, or when reading or parsing fails, including a
    /// root that is not an object. Failures are logged, not thrown.
    /// </summary>
    private JsonObject? ReadJson()
    {
        try
        {
            var path = _settingManager.CurrentValue.DataFile.Path;
            if (path is null || !File.Exists(path))
                return null;

            using var fs = File.OpenRead(path);
            return JsonNode.Parse(fs)?.AsObject();
        }
        catch (Exception e)
        {
            _logger.OnError()?.ZLogError(e, $"認証情報ファイル読み込み失敗");
        }

        return null;
    }
}
