using System.Text.Json;
using System.Text.Json.Nodes;

namespace Cydevex.JukeDoX.FileList.Factory;

/// <summary>
/// Options a file list item is created with: whether the origin file is the save target, and the
/// values stored for it by <see cref="FileListItem.ToJsonObject"/>.
/// </summary>
public sealed class FileListItemServiceFactoryOptions
{
    private readonly JsonObject? _data;

    public FileListItemServiceFactoryOptions()
    {
    }

    public FileListItemServiceFactoryOptions(JsonObject data)
    {
        _data = data;
    }

    /// <summary>
    /// 元のファイルに上書き保存するかどうかを取得または設定します。
    /// </summary>
    public bool Overwrite { get; init; }

    /// <summary>
    /// 保存された値を取得します。キーがない場合は既定値を返します。
    /// </summary>
    public T? GetValue<T>(string key)
    {
        return _data?[key] is { } node ? node.Deserialize<T>() : default;
    }
}
