/*
 * Describes a shape by an optional numeric Id and a sequence of text strings.
 */
using System.Collections.Generic;

namespace Cydevex.Documents.Pptx.Types
{
    public interface IShapeInfo
    {
        uint? Id { get; }
        IEnumerable<string> Texts { get; }
    }
}
