/*
 * Turns translated HTML back into plain text by walking every parsed node in document order. Empty
 * elements with a tag attribute are replaced by that attribute's value, which restores the
 * placeholders that TranslationTextProcessor writes as embed elements. A br becomes CRLF, and text
 * nodes are copied as they are.
 */
#region

using AngleSharp;
using AngleSharp.Dom;
using AngleSharp.Html.Parser;
using Cydevex.Extensions.Text;
using System.Text;

#endregion

namespace Cydevex.Translators.Azure.Translation;

internal static class TranslationResultParser
{
    #region Static members

    public static string ParseHtml(string str)
    {
        var parsed = new HtmlParser().ParseDocument(str);
        var buffer = new StringBuilder();

        foreach (var descendant in parsed.GetDescendants())
        {
            if (descendant is IElement element)
            {
                if (IsTagHolder(element))
                {
                    buffer.Append(element.GetAttribute("tag"));
                    continue;
                }

                if (element.LocalName.Equals(TagNames.Br, StringComparison.InvariantCultureIgnoreCase))
                {
                    buffer.Append("\r\n");
                    continue;
                }
            }

            // Text nested in any other element, such as mstrans:dictionary, is reached here as its
            // own descendant. Element text is never appended through TextContent, so nothing is
            // written twice.
            if (IsTextNode(descendant))
            {
                buffer.Append(descendant.NodeValue);
            }
        }

        return buffer.ToString();
    }

    /// <summary>
    /// An element that has text inside is not a holder, even if it has a tag attribute. Its text
    /// nodes are emitted by the loop instead.
    /// </summary>
    private static bool IsTagHolder(IElement element)
    {
        var textContent = element.TextContent;

        return textContent.IsNullOrEmpty() && element.HasAttribute("tag");
    }

    private static bool IsTextNode(INode descendant)
    {
        return descendant.NodeType == NodeType.Text;
    }

    #endregion
}
