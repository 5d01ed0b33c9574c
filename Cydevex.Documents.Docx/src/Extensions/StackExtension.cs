/*
 * Pushes OpenXML children in reverse so that popping returns them in document order, e.g. children
 * a, b, c pop as a first.
 */
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;

namespace Cydevex.Documents.Docx.Extensions;

public static class StackExtension
{
    public static void PushElementChildren(this Stack<OpenXmlElement> stack, IEnumerable<OpenXmlElement> children)
    {
        foreach (var child in children.Reverse())
        {
            stack.Push(child);
        }
    }
}
