/*
 * Maps each UserDicWordKind value to a Japanese part-of-speech label and maps labels back, so that
 * word kinds can be shown and picked by name.
 */
using Cydevex.Voices.FS.Parameters;

namespace Cydevex.Voices.FS.Dictionary;

public static class UserDicWordKindExtension
{
    /// <summary>
    /// ATTS_D_POS_FIND_ALL and any value without its own case both give an empty label.
    /// </summary>
    public static string ToDisplayString(this UserDicWordKind kind)
    {
        var value = kind switch
        {
            UserDicWordKind.ATTS_D_POS_FIND_ALL => "",
            UserDicWordKind.ATTS_D_POS_MEI_SI => "名詞",
            UserDicWordKind.ATTS_D_POS_SEI => "姓",
            UserDicWordKind.ATTS_D_POS_MEI => "名",
            UserDicWordKind.ATTS_D_POS_KOYU_MEISI => "固有名詞",
            UserDicWordKind.ATTS_D_POS_CHIMEI => "地名",
            UserDicWordKind.ATTS_D_POS_SAHEN_MEISI => "サ変名詞",
            UserDicWordKind.ATTS_D_POS_FUKU_SI => "副詞",
            UserDicWordKind.ATTS_D_POS_RENTAI_SI => "連体詞",
            UserDicWordKind.ATTS_D_POS_SETUZOKU_SI => "接続詞",
            UserDicWordKind.ATTS_D_POS_KANDOU_SI => "感動詞",
            UserDicWordKind.ATTS_D_POS_GODAN_DOUSI => "五段動詞",
            UserDicWordKind.ATTS_D_POS_ICHIDAN_DOUSI => "一段動詞",
            UserDicWordKind.ATTS_D_POS_SAHEN_DOUSI => "サ変動詞",
            UserDicWordKind.ATTS_D_POS_KEIYOU_SI => "形容詞",
            UserDicWordKind.ATTS_D_POS_KEIYOU_DOUSI => "形容動詞",
            UserDicWordKind.ATTS_D_POS_KIGOU => "記号",
            _ => ""
        };

        return value;
    }

    /// <summary>
    /// Labels must match exactly, and an empty or unknown label falls back to ATTS_D_POS_MEI_SI.
    /// ATTS_D_POS_FIND_ALL therefore does not round-trip: its empty label comes back as
    /// ATTS_D_POS_MEI_SI. Each other listed kind returns to itself, and a string with extra spaces
    /// also falls back to ATTS_D_POS_MEI_SI.
    /// </summary>
    public static UserDicWordKind FromDisplayString(this string kind)
    {
        var value = kind switch
        {
            "名詞" => UserDicWordKind.ATTS_D_POS_MEI_SI,
            "姓" => UserDicWordKind.ATTS_D_POS_SEI,
            "名" => UserDicWordKind.ATTS_D_POS_MEI,
            "固有名詞" => UserDicWordKind.ATTS_D_POS_KOYU_MEISI,
            "地名" => UserDicWordKind.ATTS_D_POS_CHIMEI,
            "サ変名詞" => UserDicWordKind.ATTS_D_POS_SAHEN_MEISI,
            "副詞" => UserDicWordKind.ATTS_D_POS_FUKU_SI,
            "連体詞" => UserDicWordKind.ATTS_D_POS_RENTAI_SI,
            "接続詞" => UserDicWordKind.ATTS_D_POS_SETUZOKU_SI,
            "感動詞" => UserDicWordKind.ATTS_D_POS_KANDOU_SI,
            "五段動詞" => UserDicWordKind.ATTS_D_POS_GODAN_DOUSI,
            "一段動詞" => UserDicWordKind.ATTS_D_POS_ICHIDAN_DOUSI,
            "サ変動詞" => UserDicWordKind.ATTS_D_POS_SAHEN_DOUSI,
            "形容詞" => UserDicWordKind.ATTS_D_POS_KEIYOU_SI,
            "形容動詞" => UserDicWordKind.ATTS_D_POS_KEIYOU_DOUSI,
            "記号" => UserDicWordKind.ATTS_D_POS_KIGOU,
            _ => UserDicWordKind.ATTS_D_POS_MEI_SI
        };

        return value;
    }
}
