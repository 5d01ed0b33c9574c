/*
 * Collects plain text while an OpenXML element tree is walked, and tracks complex fields as they
 * are met. Stack holds the elements still to visit and is seeded by Initialize with the given
 * elements' children. Begin, Separate and End field characters drive a stack of FieldComplexState;
 * field codes go to the innermost open field. When the outermost field closes, its text is
 * appended only if PrintField is set. All appended text gathers in one ZStringWriter that ToString
 * returns.
 */
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using Cysharp.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;
using Cydevex.Documents.Docx.Extensions;
using Cydevex.Documents.Docx.FieldComplex;
using Cydevex.Documents.Docx.Infrastructure;

namespace Cydevex.Documents.Docx.TextConversion;

public sealed class TextConversionState : IWalkerState
{
    private readonly ZStringWriter                                        _zStringWriter = new();

    /// <summary>
    /// One entry per open complex field, with the innermost on top, so nested fields can open while
    /// an outer one is still open.
    /// </summary>
    private          Stack<FieldComplexState>                             State          { get; } = [];
    public           Stack<OpenXmlElement>                                Stack          { get; } = [];
    public           Stack<(OpenXmlElement parent, OpenXmlElement child)> LeaveStack     { get; } = [];
    public           bool                                                 PrintDrawing          { get; init; }
    public           bool                                                 PrintParagraphBreak   { get; init; }
    public           bool                                                 PrintField            { get; init; }

    public void Initialize(params OpenXmlElement[] elements)
        => Stack.PushElementChildren(elements);

    public void AppendText(string str)
        => _zStringWriter.Write(str);

    public void AddField(string field)
    {
        // Field codes that arrive while no field is open are dropped.
        if (State.TryPeek(out var fieldComplex))
        {
            fieldComplex.AddField(field);
        }
    }

    public void SetState(FieldCharValues values)
    {
        switch (values)
        {
            case FieldCharValues.Begin:
                State.Push(new());
                break;

            case FieldCharValues.Separate:
                if (State.TryPeek(out var separateState))
                {
                    separateState.Separate();
                }

                break;

            case FieldCharValues.End:
                // An End without a matching Begin is ignored instead of throwing.
                if (!State.TryPop(out var endState))
                {
                    break;
                }

                // Only the outermost field's text is written. For Begin, Begin, End, End: the
                // first End leaves one state on the stack and writes nothing; the second empties
                // it and writes the outer field's text.
                if (State.IsEmpty())
                {
                    if (PrintField)
                    {
                        AppendText(endState.GetText());
                    }
                }

                break;
        }
    }

    public override string ToString()
        => _zStringWriter.ToString();
}
