/*
 * Collects the text of a walked HTML tree into chunks, each keyed by the id in force while it was
 * written. The walker writes text, breaks and block ends, calls NewId at each new id, and then
 * reads the chunks with GetResult.
 */
using System.Text;
using System.Text.RegularExpressions;

using AngleSharp.Dom;
using AngleSharp.Html;

using Cydevex.Extensions.TreeWalker;

namespace Cydevex.Documents.EPUB3.Content;

public sealed class Epub3Html5ContentWalkerState : IWalkerState<INode>
{
    private string? _id;
    private readonly List<TextById> _textByIds = new();

    public Epub3Html5ContentWalkerState(Epub3RubyMode mode)
    {
        this.StringBuilder = new StringBuilder();
        this.Epub3RubyMode = mode;
    }

    public Stack<INode> Stack { get; } = new();
    public Stack<WalkerLeaveMemo<INode>> LeaveStack { get; } = new();

    private StringBuilder StringBuilder { get; }
    public Epub3RubyMode Epub3RubyMode { get; }

    /// <summary>
    /// Closes the current chunk under the previous id, even when the buffer is empty, then starts
    /// buffering text for the new id.
    /// </summary>
    public void NewId(string? id)
    {
        string? currentId = _id;
        string content = Regex.Replace(StringBuilder.ToString(), " +", " ");
        this._textByIds.Add(new TextById(currentId, content));
        _id = id;
        StringBuilder.Clear();
    }

    public void WriteTextNode(IText text)
    {
        string content = text.Text;
        content = content.Replace("\t", " ");
        content = content.Replace("\r\n", " ");
        content = content.Replace("\r", " ");
        content = content.Replace("\n", " ");
        // For example, "a\tb\r\n  c" becomes "a b c". Newlines added later by WriteBreak survive,
        // because only spaces are collapsed.
        content = Regex.Replace(content, " +", " ");
        StringBuilder.Append(content);
    }

    public void WriteBreak() => StringBuilder.AppendLine();

    public void WriteBlockEnd() => StringBuilder.AppendLine();

    public IEnumerable<TextById> GetResult()
    {
        // Unlike NewId, an empty trailing buffer adds no chunk.
        if (StringBuilder.Length > 0)
        {
            string? currentId = _id;
            string content = Regex.Replace(StringBuilder.ToString(), " +", " ");
            this._textByIds.Add(new TextById(currentId, content));
            _id = null;
            StringBuilder.Clear();
        }

        return this._textByIds;
    }
}
