/*
 * Plain mutable record of a dictionary word; both string properties start empty rather than null,
 * and Kanagaki may be absent.
 */
namespace Cydevex.Voices.HitVoice.Dictionary;

public class DictionaryWord
{
    public int AccAto
    {
        get;
        set;
    }

    public int AccMae
    {
        get;
        set;
    }

    public int? Kanagaki
    {
        get;
        set;
    }

    public string Hyoki
    {
        get;
        set;
    } = "";

    public string Yomi
    {
        get;
        set;
    } = "";
}
