/*
 * Chooses whether hyperlinks are ignored or shown in square brackets.
 */
namespace Cydevex.Documents.Docx.ModelConversion;

public enum HyperLinkMode
{
    Ignore,
    ShowInSquareBracket,
}
