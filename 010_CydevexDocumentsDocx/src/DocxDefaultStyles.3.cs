namespace Cydevex.Documents.Docx
{
    public static partial class DocxDefaultStyles
    {
    }
}
