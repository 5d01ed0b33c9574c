using System.ComponentModel;

namespace Cydevex.Voices.Dictionary.Import;

/// <summary>
/// インポートしようとしている辞書の項目
/// </summary>
public interface IImportEntry : INotifyPropertyChanged
{
    /// <summary>
    /// インポート可能かどうか
    /// </summary>
    ImportSupportFlag SupportFlag { get; }

    /// <summary>
    /// 同一キーが存在するどうか
    /// </summary>
    ImportExistFlag ExistFlag { get; }

    /// <summary>
    /// 操作を指定する
    /// </summary>
    ImportAction ImportAction { get; set; }

    /// <summary>
    /// 指定可能な操作
    /// </summary>
    ImportAction[] AvailableActions { get; }

    /// <summary>
    /// 新しい項目
    /// </summary>
    string NewDescription { get; }

    /// <summary>
    /// 古い項目
    /// </summary>
    string OldDescription { get; }
}
