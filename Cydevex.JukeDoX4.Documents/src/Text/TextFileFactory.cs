/*
 * Writes a new text file as UTF-8 without a byte order mark, creating the file or replacing any
 * existing one with the given content.
 */
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Cydevex.JukeDoX4.Documents.Text;

public static class TextFileFactory
{
    /// <summary>
    /// 新規テキストファイルを作成する
    /// </summary>
    /// <returns></returns>
    public static async Task Create(string file, string? content, CancellationToken cancellationToken)
    {
        // 書き込み
        await File.WriteAllTextAsync(file, content, new UTF8Encoding(false), cancellationToken);
    }
}
