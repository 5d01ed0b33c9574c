/*
 * Image content model holding a path and a description string, both set at construction or through
 * init.
 */
namespace Cydevex.Documents.Docx.ModelConversion;

public sealed class DocxImageModel : DocxContentModel
{
    public DocxImageModel(string path, string description)
    {
        Path = path;
        Description = description;
    }

    public string Path { get; init; }

    public string Description { get; init; }
}
