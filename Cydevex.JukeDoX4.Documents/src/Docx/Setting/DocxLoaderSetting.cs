/*
 * Settings record naming the preferred docx loader, defaulting to DocxAsTextLoader and settable
 * only during initialization.
 */
namespace Cydevex.JukeDoX4.Documents.Docx.Setting;

public sealed record DocxLoaderSetting
{
    public string PreferredLoader
    {
        get;

        init => field = value;
    } = "DocxAsTextLoader";
}
