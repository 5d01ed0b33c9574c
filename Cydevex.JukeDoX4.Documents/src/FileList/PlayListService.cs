/*
 * Saves the open file list to a JSON playlist and opens it again later. Both directions read the
 * path from the current FileListOption on each call, so a changed setting applies to the next save
 * or load. Save writes one object per item, each with a Selected flag. LoadAsync opens each saved
 * entry in order through FileListItemFactory, then selects the marked one. Both bodies are wrapped
 * in a catch-all, so errors are logged and never thrown to the caller.
 */
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Extensions.Options;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Logging;
using Cydevex.JukeDoX.FileList;
using Cydevex.JukeDoX.FileList.Factory;
using Cydevex.JukeDoX.FileList.Setting;
using Cydevex.SourceGenerators.Logging;
using ZLogger;

namespace Cydevex.JukeDoX4.Documents.FileList;

/// <summary>
/// 開いているファイルの一覧を既定のプレイリスト(<see cref="FileListOption.DefaultPlayList"/>)に保存し、起動時に開き直します。
/// </summary>
[Logging("StaticLogger", "_logger")]
public sealed partial class PlayListService : IFileListSaveService, IFileListLoadService
{
    private readonly IOptionsMonitor<FileListOption> _optionsMonitor;
    private readonly FileListItemCollection _fileList;
    private readonly FileListSelector _fileListSelector;
    private readonly FileListItemFactory _factory;
    private readonly JsonSerializerOptions _options = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, WriteIndented = true };

    public PlayListService(IOptionsMonitor<FileListOption> optionsMonitor, FileListItemCollection fileList, FileListSelector fileListSelector, FileListItemFactory factory)
    {
        _optionsMonitor = optionsMonitor;
        _fileList = fileList;
        _fileListSelector = fileListSelector;
        _factory = factory;
    }

    /// <inheritdoc />
    public void Save()
    {
        try
        {
            var path = _optionsMonitor.CurrentValue.DefaultPlayList.Path;
            var selected = _fileListSelector.Selected.Value;
            // One object per item in list order; the item shown in the editor is marked Selected.
            var items = new JsonArray(_fileList.Select(x => (JsonNode?)x.ToJsonObject(_options, x.Equals(selected))).ToArray());

            // This replaces any earlier playlist. An empty list writes [].
            File.WriteAllText(path, items.ToJsonString(_options));
        }
        catch (Exception x)
        {
            _logger.OnError()?.ZLogError(x, $"");
        }
    }

    /// <inheritdoc />
    public async Task LoadAsync(CancellationToken cancellationToken)
    {
        try
        {
            var path = _optionsMonitor.CurrentValue.DefaultPlayList.Path;
            // If there is no playlist yet, there is nothing to open and no error.
            if (!File.Exists(path)) return;

            await using var stream = File.OpenRead(path);
            // If the root is not an array, the whole file is ignored. Entries that are not objects
            // are skipped by OfType below.
            if (await JsonNode.ParseAsync(stream, cancellationToken: cancellationToken) is not JsonArray items) return;

            // Opened one after another so the list keeps the saved order.
            FileListItem? selected = null;
            foreach (var item in items.OfType<JsonObject>())
            {
                // An entry whose Path does not deserialize to an origin is skipped, and the other
                // entries still load.
                if (item["Path"].Deserialize<DocumentOrigin>(_options) is not { } origin) continue;

                var fileListItem = await _factory.OpenSavedAsync(origin, item, cancellationToken);
                // A missing flag reads as null and does not count. If several entries are marked,
                // the last one wins.
                if (item["Selected"]?.GetValue<bool>() == true)
                {
                    selected = fileListItem;
                }
            }

            // Selected once all items are open: each open is selected again when SelectNewOpenedFile is on.
            if (selected is not null)
            {
                _fileListSelector.Select(selected);
            }
        }
        catch (Exception x)
        {
            // Cancellation and parse failures land here too, so LoadAsync completes normally
            // instead of throwing.
            _logger.OnError()?.ZLogError(x, $"");
        }
    }
}
