/*
 * Keeps a newest-first list of last playback positions that is read from a JSON history file when
 * the object is built and rewritten after each accepted entry. The constructor gets the file path
 * from the current options, reads the file, and keeps only entries that are non-null and pass
 * Validate. SaveLastPlay builds a position from the playback result and parameter, inserts it at
 * the front of SaveModel, and writes the collection back to the file, cut to HistoryCount entries.
 * Read and write failures are logged and swallowed, so callers never see an exception from the
 * file. Path and count are read from CurrentValue on every load and save, so changed settings take
 * effect on the next file access.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Runtime.Serialization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Cydevex.Documents;
using Cydevex.Extensions.Collections;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Logging;
using Cydevex.JukeDoX4.Playback.LowLevel;
using Cydevex.JukeDoX4.Playback.PositionSaving;
using Cydevex.JukeDoX4.Playback.Setting;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using ZLogger;

namespace Cydevex.JukeDoX4.Playback.PositionSaving;

[Disposable("_d")]
[Logging("StaticLogger", "_logger")]
public sealed class LastPositionSaveService : IDisposable
{
    private readonly IOptionsMonitor<PlaybackOption> _settingManager;

    /// <summary>
    /// 再生履歴を指定された場所にファイルとしてを保存またはロードする
    /// ヒストリファイルは `HistoryFile#Path` で取得可能
    /// </summary>
    /// <param name="settingManager">設定管理を行う <see cref="PlaybackOption"/> オブジェクト。保存先の指定などの設定情報を含む</param>
    public LastPositionSaveService(IOptionsMonitor<PlaybackOption> settingManager)
    {
        _settingManager = settingManager;
        // LoadFile is a lazy iterator, and the collection expression runs it to the end here, so
        // the file is read in the constructor. _settingManager must be assigned first because
        // LoadFile reads the path from it.
        SaveModel = [.. LoadFile()];
    }

    /// <summary>再生履歴を保存・管理するコレクションを取得する。</summary>
    public ObservableCollection<LastPlayPosition> SaveModel { get; }

    public void SaveLastPlay(PlaybackResult playbackResult, PlayParameter parameter)
    {
        // When the result is not flagged for saving, nothing is created, added or written.
        if (!playbackResult.SaveOnFinish)
        {
            return;
        }

        var position = LastPlayPosition.Create(parameter, playbackResult);
        if (!position.Validate())
        {
            // logging
            _logger.OnWarning()?.ZLogWarning($"情報が不足しているため、再生終了位置を保存できませんでした。");
            return;
        }

        // Inserting at index 0 keeps the newest entry first, so the Take in SaveFile keeps the
        // newest ones. For example, with HistoryCount 3 and four entries after the insert, the
        // file holds the first three, while SaveModel in memory still holds all four.
        Append(position);
        Save();
    }

    private void Append(LastPlayPosition position)
    {
        SaveModel.Insert(0, position);
    }

    private void Save()
    {
        SaveFile(SaveModel.ToArray());
    }

    [IgnoreDataMember]
    private static readonly Microsoft.Extensions.Logging.ILogger StaticLogger = LogManager.CreateLogger(nameof(LastPositionSaveService));

    /// <summary>
    /// Reading and writing share these options, so both sides agree on the format: enums as names,
    /// Index and Range values through their converters, non-ASCII text written unescaped, and
    /// indented output.
    /// </summary>
    private readonly JsonSerializerOptions _options = new()
    {
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        Converters =
            {
                new JsonStringEnumConverter(),
                IndexJsonConverter.Instance,
                RangeJsonConverter.Instance,
            },
        WriteIndented = true,
    };

    [IgnoreDataMember]
    private readonly Microsoft.Extensions.Logging.ILogger<LastPositionSaveService> _logger = LogManager.CreateLogger<LastPositionSaveService>();

    /// <summary>
    /// データをロードする。有効なもののみを返す
    /// </summary>
    private IEnumerable<LastPlayPosition> LoadFile()
    {
        var filePath = _settingManager.CurrentValue.HistoryFile.Path;
        if (!File.Exists(filePath))
        {
            yield break;
        }
        // The try/catch sits inside a lambda because C# forbids yield return inside a try block
        // that has a catch clause. A failed read becomes null.
        var models = new Func<IEnumerable<LastPlayPosition>?>(() =>
        {
            try
            {
                using var file = File.OpenRead(filePath);

                return JsonSerializer.Deserialize<IReadOnlyList<LastPlayPosition>>(file, _options);
            }
            catch (Exception e)
            {
                _logger.OnError()?.ZLogError(e, $"再生履歴ファイル<{filePath}>の読み込みに失敗しました。");
                Console.WriteLine(e);
                return null;
            }
        })();
        // A null result, from a read error or from a file whose JSON is the literal null, gives an
        // empty history.
        if (models is null)
        {
            yield break;
        }
        foreach (var model in models)
        {
            if (model is null)
            {
                continue;
            }
            if (model.Validate())
            {
                yield return model;
            }
        }
    }

    /// <summary>
    /// データのセーブ
    /// </summary>
    private void SaveFile(IEnumerable<LastPlayPosition> model)
    {
        var path = _settingManager.CurrentValue.HistoryFile.Path;
        path.AsFilePath().EnsureParentDirectoryExists();
        try
        {
            // FileMode.Create truncates an existing file, so the old contents are replaced
            // entirely.
            using var file = File.Open(path, FileMode.Create, FileAccess.Write);
            // A HistoryCount of zero or less makes Take yield nothing, so an empty array is
            // written.
            var historyModel = model.Take(_settingManager.CurrentValue.HistoryCount).ToArray();

            JsonSerializer.SerializeToDocument(historyModel, _options);
            JsonSerializer.Serialize(file, historyModel, _options);
        }
        catch (Exception e)
        {
            // The new entry stays in SaveModel even when the write fails.
            _logger.OnError()?.ZLogError(e, $"再生履歴ファイル<{path}>の書き込みに失敗しました。");
        }
    }

    [IgnoreDataMember]
    private bool disposedValue;

    /// <summary>
    /// Disposeを実行します。
    /// </summary>
    public void Dispose()
    {
        // このコードを変更しないでください。クリーンアップ コードを 'Dispose(bool disposing)' メソッドに記述します
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    [IgnoreDataMember]
    private readonly CompositeDisposable _d = [];

    /// <summary>
    /// The disposedValue flag makes a second call do nothing. The finalizer passes false, so _d is
    /// released only on an explicit Dispose.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                _d.Dispose();
            }

            disposedValue = true;
        }
    }

    ~LastPositionSaveService()
    {
        // このコードを変更しないでください。クリーンアップ コードを 'Dispose(bool disposing)' メソッドに記述します
        Dispose(false);
    }
}
