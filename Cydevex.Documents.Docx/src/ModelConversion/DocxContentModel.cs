/*
 * Defines the abstract base for content models and a field model that wraps one
 * FieldComplex.FieldComplexState value given at construction.
 */
using Cysharp.Text;

namespace Cydevex.Documents.Docx.ModelConversion;

public abstract class DocxContentModel;

public sealed class DocxFieldModel : DocxContentModel
{
    public DocxFieldModel(FieldComplex.FieldComplexState state)
    {
        State = state;
    }

    public FieldComplex.FieldComplexState State { get; init; }
}
