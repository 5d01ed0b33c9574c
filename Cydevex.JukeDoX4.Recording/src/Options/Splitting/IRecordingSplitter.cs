using System.ComponentModel;
using System.Text.Json.Serialization;
using Cydevex.Extensions.Text.TextFinders;

namespace Cydevex.JukeDoX4.Recording.Options.Splitting;

/// <summary>
/// 録音するテキストの区切りです。設定には <see cref="RecordingSplitterJsonConverter"/> で保存します。
/// </summary>
[JsonConverter(typeof(RecordingSplitterJsonConverter))]
public interface IRecordingSplitter : INotifyPropertyChanged
{
    /// <summary> 内部用の名前 </summary>
    string Name { get; }

    /// <summary> ユーザーに提示するための値 </summary>
    string DisplayValue { get; }

    /// <summary> ユーザーに提示するためのオプション </summary>
    string DisplayOption { get; }

    /// <summary> ユーザーが手動で追加した値か </summary>
    bool UserDefined { get; }

    /// <summary> 保存する区切りの種類 </summary>
    SplitterType SplitterType { get; }

    /// <summary> 選ばれているか </summary>
    bool Selected { get; set; }

    /// <summary> 先頭で分割するか </summary>
    bool CutAtStart { get; }

    /// <summary> 末尾で分割するか </summary>
    bool CutAtEnd { get; }

    /// <summary> 登場順序で連続しているテキストのひと固まりを結合するか </summary>
    bool Merge { get; }

    /// <summary> 読み上げテキストの分割オブジェクトを取得 </summary>
    ITextFinder GetCutter();
}

/// <summary>
/// 区切りの種類です。保存するときの "Type" の値になります。
/// </summary>
public enum SplitterType
{
    Text,
    TextList,
    Regex,
}
