using System.Collections.Generic;

namespace Cydevex.Voices.Dictionary.Import
{
    /// <summary>
    /// 辞書ファイルのインポートとエクスポートに関してダイアログサービスが使うのIF
    /// </summary>
    public interface IDictionaryImportDialogService
    {
        /// <summary>
        /// インポートファイルの中身をダイアログで表示し、修正や操作後のリストを返す
        /// </summary>
        /// <param name="entries"></param>
        /// <returns></returns>
        IReadOnlyList<IImportEntry> ShowSelectImportActionDialog(IReadOnlyList<IImportEntry> entries);

        /// <summary>
        /// 辞書ファイルを開いて行ごとに変換して返す
        /// </summary>
        /// <returns></returns>
        IAsyncEnumerable<IImportableDictionaryEntry> OpenDictionaryExportFile();
    }
}
