/*
 * Gathers text from walked nodes into segments, each tagged with the id that was active when its
 * text was written. Text nodes have their whitespace normalized before buffering, and breaks and
 * block ends add newlines. NewId closes the current segment and starts a new one. GetResult closes
 * the last non-empty segment and returns all of them.
 */
using System.Collections.Generic;
using System.Text;
using AngleSharp.Dom;
using Cydevex.Extensions.TreeWalker;

namespace Cydevex.Documents.EPUB2.Content;

public sealed class Epub2ContentWalkerState : IWalkerState<INode>
{
    private readonly List<TextById> _textByIds = new List<TextById>();
    public Stack<INode> Stack { get; } = new Stack<INode>();
    public Stack<WalkerLeaveMemo<INode>> LeaveStack { get; } = new Stack<WalkerLeaveMemo<INode>>();

    public Epub2ContentWalkerState(Epub2RubyMode mode)
    {
        StringBuilder = new StringBuilder();
        RubyMode = mode;
    }

    private StringBuilder StringBuilder { get; }
    public Epub2RubyMode RubyMode { get; }

    /// <summary>
    /// Null until the first NewId call, so any text written before an id is set is stored under a
    /// null id.
    /// </summary>
    private string _id;
    public void NewId(string id)
    {
        // Flushes even an empty buffer, so every call adds one entry, including an empty one when
        // ids arrive back to back.
        _textByIds.Add(
            new TextById(
                _id,
                System.Text.RegularExpressions.Regex.Replace(StringBuilder.ToString(), " +", " ")));
        _id = id;
        StringBuilder.Clear();
    }

    public void WriteTextNode(IText text)
    {
        string s = text.Text;
        s = s.Replace("\t", " ");
        s = s.Replace("\r\n", " ");
        s = s.Replace("\r", " ");
        s = s.Replace("\n", " ");
        // Collapses the runs of spaces left by the replacements above; for example "a\t\n b"
        // becomes "a   b" and then "a b".
        s = System.Text.RegularExpressions.Regex.Replace(s, " +", " ");
        StringBuilder.Append(s);
    }

    public void WriteBreak()
    {
        StringBuilder.AppendLine();
    }

    public void WriteBlockEnd()
    {
        StringBuilder.AppendLine();
    }

    public IEnumerable<TextById> GetResult()
    {
        // Unlike NewId, an empty trailing buffer adds no entry.
        if (StringBuilder.Length > 0)
        {
            _textByIds.Add(
                new(
                    _id,
                    System.Text.RegularExpressions.Regex.Replace(StringBuilder.ToString(), " +", " ")));
            _id = null;
            StringBuilder.Clear();
        }
        return _textByIds;
    }
}
