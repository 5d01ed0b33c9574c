/*
 * Classifies a drawing as a picture, a text box or unsupported.
 */
namespace Cydevex.Documents.Docx.HtmlConversion;

public enum DrawingKind
{
    Unsupported,
    Picture,
    TextBox
}
