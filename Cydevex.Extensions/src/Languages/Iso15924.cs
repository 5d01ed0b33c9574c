/*
 * Models a script as a pair of code and display name, with a fixed table of predefined instances
 * whose names are written in Japanese, plus a lookup keyed by code and a JSON converter. The
 * record is tied to Iso15924JsonConverter by attribute, so System.Text.Json always reads and
 * writes it as an object with exactly two string properties, Code and Name. The static instances
 * are created by field initializers, and the All dictionary is built from those same instances
 * afterwards. That dictionary depends on C# running static initializers in textual order, so the
 * fields must stay above it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using static System.Diagnostics.Debug;

namespace Cydevex.Extensions.Languages;

/// <summary>
/// Handles both directions of JSON for Iso15924. Property names come from nameof, so they are
/// always "Code" and "Name" and do not follow any naming policy in the serializer options; a
/// payload produced with camelCase names would not be read back.
/// </summary>
public sealed class Iso15924JsonConverter : JsonConverter<Iso15924>
{
    /// <summary>
    /// Builds a new record from whatever code and name the JSON carries, without checking them
    /// against All. Unknown codes are accepted, and a known one yields a fresh instance rather than
    /// the static field. Because records compare by value, the result still equals the matching
    /// static field, for example Latn.
    /// </summary>
    public override Iso15924? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // ParseValue consumes the whole current value, nested content included, and leaves the
        // reader just past it, which is what the serializer expects from Read. Working on a
        // JsonElement lets properties be looked up by name in any order.
        var element = JsonElement.ParseValue(ref reader);
        // Only an object is accepted. A string such as "Latn", a number or a JSON null all fail
        // here, so a bare code cannot stand in for the object form.
        if (element.ValueKind != JsonValueKind.Object)
        {
            throw new JsonException();
        }
        // GetProperty matches names case-sensitively and throws KeyNotFoundException when the
        // property is absent, so {"code":"Latn","name":"x"} fails here rather than at the null
        // check below. Extra properties in the object are ignored.
        var c = element.GetProperty(nameof(Iso15924.Code));
        var n = element.GetProperty(nameof(Iso15924.Name));
        // GetString returns null for a JSON null and throws InvalidOperationException for any
        // non-string kind such as a number. The property patterns require both values to be
        // non-null, so {"Code":"Latn","Name":null} falls through to the exception below. An empty
        // string still passes.
        if (c.GetString() is { } code && n.GetString() is { } name)
        {
            // Target-typed new calls the record's primary constructor, so Code and Name are stored
            // exactly as read, with no trimming or case change.
            return new(code, name);
        }
        // Reached when either property is a JSON null.
        throw new JsonException();
    }

    /// <summary>
    /// Emits the same two-property shape that Read expects, so any written value can be read back
    /// into an equal record. Output for Latn is {"Code":"Latn","Name":"ラテン文字"}, apart from escaping
    /// chosen by the writer's encoder.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, Iso15924 value, JsonSerializerOptions options)
    {
        writer.WriteStartObject();
        // Code is written before Name, but Read looks both up by name, so their order in the JSON
        // does not matter when reading.
        writer.WriteString(nameof(Iso15924.Code), value.Code);
        writer.WriteString(nameof(Iso15924.Name), value.Name);
        writer.WriteEndObject();
    }
}

/// <see href="http://unicode.org/iso15924/codelists.html">Codes for the representation of names of scripts</see>
[JsonConverter(typeof(Iso15924JsonConverter))]
public sealed record Iso15924(string Code, string Name)
{
    /// <summary>
    /// One public static instance per script, each built through the primary constructor with a
    /// four-letter code and its display name. The field name always equals the code string, which
    /// keeps the dictionary entries below readable. These fields are assigned in the order written,
    /// before All is built.
    /// </summary>
    public static Iso15924 Afak = new("Afak", "アファカ文字");
    public static Iso15924 Arab = new("Arab", "アラビア文字");
    public static Iso15924 Armi = new("Armi", "帝国アラム文字");
    public static Iso15924 Armn = new("Armn", "アルメニア文字");
    public static Iso15924 Avst = new("Avst", "アヴェスター文字");
    public static Iso15924 Bali = new("Bali", "バリ文字");
    public static Iso15924 Bamu = new("Bamu", "バムン文字");
    public static Iso15924 Bass = new("Bass", "バサ文字");
    public static Iso15924 Batk = new("Batk", "バタク文字");
    public static Iso15924 Beng = new("Beng", "ベンガル文字");
    public static Iso15924 Blis = new("Blis", "ブリスシンボル");
    public static Iso15924 Bopo = new("Bopo", "注音符号");
    public static Iso15924 Brah = new("Brah", "ブラーフミー文字");
    public static Iso15924 Brai = new("Brai", "ブライユ点字");
    public static Iso15924 Bugi = new("Bugi", "ブギス文字");
    public static Iso15924 Buhd = new("Buhd", "ブヒッド文字");
    public static Iso15924 Cakm = new("Cakm", "チャクマ文字");
    public static Iso15924 Cans = new("Cans", "カナダ先住民文字");
    public static Iso15924 Cari = new("Cari", "カリア文字");
    public static Iso15924 Cham = new("Cham", "チャム文字");
    public static Iso15924 Cher = new("Cher", "チェロキー文字");
    public static Iso15924 Cirt = new("Cirt", "キアス");
    public static Iso15924 Copt = new("Copt", "コプト文字");
    public static Iso15924 Cprt = new("Cprt", "キプロス音節文字");
    public static Iso15924 Cyrl = new("Cyrl", "キリル文字");
    public static Iso15924 Cyrs = new("Cyrs", "キリル文字（古代教会スラヴ語での異種）");
    public static Iso15924 Deva = new("Deva", "デーヴァナーガリー（ナーガリー）");
    public static Iso15924 Dsrt = new("Dsrt", "デザレット文字（モルモン）");
    public static Iso15924 Dupl = new("Dupl", "デュプロワイェ速記");
    public static Iso15924 Egyd = new("Egyd", "エジプトのデモティック");
    public static Iso15924 Egyh = new("Egyh", "エジプトのヒエラティック");
    public static Iso15924 Egyp = new("Egyp", "エジプトのヒエログリフ");
    public static Iso15924 Elba = new("Elba", "エルバサン文字");
    public static Iso15924 Ethi = new("Ethi", "エチオピア文字（ゲエズ）");
    public static Iso15924 Geok = new("Geok", "フツリ（アソムタヴルリ及びヌスフリ）");
    public static Iso15924 Geor = new("Geor", "グルジア文字（ムヘドルリ）");
    public static Iso15924 Glag = new("Glag", "グラゴル文字");
    public static Iso15924 Goth = new("Goth", "ゴート文字");
    public static Iso15924 Gran = new("Gran", "グランタ文字");
    public static Iso15924 Grek = new("Grek", "ギリシア文字");
    public static Iso15924 Gujr = new("Gujr", "グジャラーティー文字");
    public static Iso15924 Guru = new("Guru", "グルムキー文字");
    public static Iso15924 Hang = new("Hang", "ハングル");
    public static Iso15924 Hani = new("Hani", "漢字");
    public static Iso15924 Hano = new("Hano", "ハヌノオ文字");
    public static Iso15924 Hans = new("Hans", "漢字（簡体字）");
    public static Iso15924 Hant = new("Hant", "漢字（伝統字）");
    public static Iso15924 Hebr = new("Hebr", "ヘブライ文字");
    public static Iso15924 Hira = new("Hira", "平仮名");
    public static Iso15924 Hluw = new("Hluw", "アナトリア・ヒエログリフ（ルヴィア、ヒッタイト）");
    public static Iso15924 Hmng = new("Hmng", "パハウ・フモン文字");
    public static Iso15924 Hrkt = new("Hrkt", "仮名（平仮名＋片仮名の別名）");
    public static Iso15924 Hung = new("Hung", "古代マジャル文字");
    public static Iso15924 Inds = new("Inds", "インダス文字（ハラッパ）");
    public static Iso15924 Ital = new("Ital", "古イタリア文字（エトルリア文字、オスク文字等）");
    public static Iso15924 Java = new("Java", "ジャワ文字");
    public static Iso15924 Jpan = new("Jpan", "日本語（漢字＋平仮名＋片仮名の別名）");
    public static Iso15924 Jurc = new("Jurc", "女真文字");
    public static Iso15924 Kali = new("Kali", "カヤー文字");
    public static Iso15924 Kana = new("Kana", "片仮名");
    public static Iso15924 Khar = new("Khar", "カローシュティー文字");
    public static Iso15924 Khmr = new("Khmr", "クメール文字");
    public static Iso15924 Khoj = new("Khoj", "ホジャ文字");
    public static Iso15924 Knda = new("Knda", "カンナダ文字");
    public static Iso15924 Kore = new("Kore", "朝鮮語（ハングル＋漢字の別名）");
    public static Iso15924 Kpel = new("Kpel", "クペレ文字");
    public static Iso15924 Kthi = new("Kthi", "カイティー文字");
    public static Iso15924 Lana = new("Lana", "タイ・タム文字（ラーンナー文字）");
    public static Iso15924 Laoo = new("Laoo", "ラーオ文字");
    public static Iso15924 Latf = new("Latf", "ラテン文字（フラクトゥール）");
    public static Iso15924 Latg = new("Latg", "ラテン文字（ゲール文字）");
    public static Iso15924 Latn = new("Latn", "ラテン文字");
    public static Iso15924 Lepc = new("Lepc", "レプチャ文字（ロン文字）");
    public static Iso15924 Limb = new("Limb", "リンブ文字");
    public static Iso15924 Lina = new("Lina", "線文字A");
    public static Iso15924 Linb = new("Linb", "線文字B");
    public static Iso15924 Lisu = new("Lisu", "フレイザー文字");
    public static Iso15924 Loma = new("Loma", "ロマ文字（マンデ語派）");
    public static Iso15924 Lyci = new("Lyci", "リュキア文字");
    public static Iso15924 Lydi = new("Lydi", "リディア文字");
    public static Iso15924 Mand = new("Mand", "マンダ文字");
    public static Iso15924 Mani = new("Mani", "マニ文字");
    public static Iso15924 Maya = new("Maya", "マヤ文字");
    public static Iso15924 Mend = new("Mend", "メンデ文字");
    public static Iso15924 Merc = new("Merc", "メロエ草書体");
    public static Iso15924 Mero = new("Mero", "メロエ文字");
    public static Iso15924 Mlym = new("Mlym", "マラヤーラム文字");
    public static Iso15924 Mong = new("Mong", "モンゴル文字");
    public static Iso15924 Moon = new("Moon", "ムーン文字");
    public static Iso15924 Mroo = new("Mroo", "ムロ文字（ムル）");
    public static Iso15924 Mtei = new("Mtei", "メイテイ文字");
    public static Iso15924 Mymr = new("Mymr", "ビルマ文字");
    public static Iso15924 Narb = new("Narb", "古北アラビア文字");
    public static Iso15924 Nbat = new("Nbat", "ナバテア文字");
    public static Iso15924 Nkgb = new("Nkgb", "ゴバ文字");
    public static Iso15924 Nkoo = new("Nkoo", "ンコ文字");
    public static Iso15924 Nshu = new("Nshu", "女書");
    public static Iso15924 Ogam = new("Ogam", "オガム文字");
    public static Iso15924 Olck = new("Olck", "オル・チキ文字");
    public static Iso15924 Orkh = new("Orkh", "突厥文字（オルホン文字）");
    public static Iso15924 Orya = new("Orya", "オリヤー文字");
    public static Iso15924 Osma = new("Osma", "オスマニャ文字");
    public static Iso15924 Palm = new("Palm", "パルミラ文字");
    public static Iso15924 Perm = new("Perm", "古ペルム文字");
    public static Iso15924 Phag = new("Phag", "パスパ文字");
    public static Iso15924 Phli = new("Phli", "碑文のパフラヴィー文字");
    public static Iso15924 Phlp = new("Phlp", "詩篇のパフラヴィー文字 (Psalter Pahlavi)");
    public static Iso15924 Phlv = new("Phlv", "書籍のパフラヴィー文字 (Book Pahlavi)");
    public static Iso15924 Phnx = new("Phnx", "フェニキア文字");
    public static Iso15924 Plrd = new("Plrd", "ミャオ文字（ポラード文字）");
    public static Iso15924 Prti = new("Prti", "碑文のパルティア文字");
    public static Iso15924 Rjng = new("Rjng", "ルジャン文字");
    public static Iso15924 Roro = new("Roro", "ロンゴロンゴ");
    public static Iso15924 Runr = new("Runr", "ルーン文字");
    public static Iso15924 Samr = new("Samr", "サマリア文字");
    public static Iso15924 Sara = new("Sara", "サラティ");
    public static Iso15924 Sarb = new("Sarb", "南アラビア文字");
    public static Iso15924 Saur = new("Saur", "サウラーシュトラ文字");
    public static Iso15924 Sgnw = new("Sgnw", "サイン・ライティング");
    public static Iso15924 Shaw = new("Shaw", "シェイヴィアン文字（ショー）");
    public static Iso15924 Shrd = new("Shrd", "シャーラダー文字");
    public static Iso15924 Sind = new("Sind", "クダワディ文字（シンド語）");
    public static Iso15924 Sinh = new("Sinh", "シンハラ文字");
    public static Iso15924 Sora = new("Sora", "ソラ・ソンペン");
    public static Iso15924 Sund = new("Sund", "スンダ文字");
    public static Iso15924 Sylo = new("Sylo", "シロティ・ナグリ文字");
    public static Iso15924 Syrc = new("Syrc", "シリア文字");
    public static Iso15924 Syre = new("Syre", "シリア文字（エストランゲロ体）");
    public static Iso15924 Syrj = new("Syrj", "シリア文字（セルトー体。西方書体とも）");
    public static Iso15924 Syrn = new("Syrn", "シリア文字（ネストリウス体。東方書体とも）");
    public static Iso15924 Tagb = new("Tagb", "タグバヌワ文字");
    public static Iso15924 Takr = new("Takr", "タークリー文字（ターンクリー）");
    public static Iso15924 Tale = new("Tale", "タイ・ナ文字");
    public static Iso15924 Talu = new("Talu", "タイ・ロ文字");
    public static Iso15924 Taml = new("Taml", "タミル文字");
    public static Iso15924 Tang = new("Tang", "西夏文字");
    public static Iso15924 Tavt = new("Tavt", "タイ・ヴィエト文字");
    public static Iso15924 Telu = new("Telu", "テルグ文字");
    public static Iso15924 Teng = new("Teng", "テングワール");
    public static Iso15924 Tfng = new("Tfng", "ティフナグ文字（ベルベル）");
    public static Iso15924 Tglg = new("Tglg", "タガログ文字");
    public static Iso15924 Thaa = new("Thaa", "ターナ文字");
    public static Iso15924 Thai = new("Thai", "タイ文字");
    public static Iso15924 Tibt = new("Tibt", "チベット文字");
    public static Iso15924 Tirh = new("Tirh", "ティルフター文字");
    public static Iso15924 Ugar = new("Ugar", "ウガリット文字");
    public static Iso15924 Vaii = new("Vaii", "ヴァイ文字");
    public static Iso15924 Visp = new("Visp", "視話法");
    public static Iso15924 Wara = new("Wara", "ワラング・クシティ文字");
    public static Iso15924 Wole = new("Wole", "ウォレアイ文字");
    public static Iso15924 Xpeo = new("Xpeo", "古代ペルシア楔形文字");
    public static Iso15924 Xsux = new("Xsux", "シュメール=アッカド楔形文字");
    public static Iso15924 Yiii = new("Yiii", "彝文字");

    /// <summary>
    /// Maps each code to its shared instance. It relies on every field above already being
    /// assigned, because C# runs static initializers in the order they appear; if this property
    /// were moved above the fields, each entry would read Code from a null reference and the type
    /// initializer would fail. The index initializer assigns through the indexer, so two entries
    /// with the same code would not throw, and the later one would silently replace the earlier.
    /// The dictionary uses the default ordinal, case-sensitive string comparer, so All["Latn"]
    /// returns Latn while All["latn"] throws KeyNotFoundException and TryGetValue("latn", out _)
    /// returns false. Exposing it as IReadOnlyDictionary offers lookup and enumeration but no add
    /// or remove. The JsonIgnore attribute changes nothing here, since serialization goes through
    /// the converter, which writes only Code and Name.
    /// </summary>
    [JsonIgnore]
    public static IReadOnlyDictionary<string, Iso15924> All { get; } =
        new Dictionary<string, Iso15924>
        {
            [Afak.Code] = Afak,
            [Arab.Code] = Arab,
            [Armi.Code] = Armi,
            [Armn.Code] = Armn,
            [Avst.Code] = Avst,
            [Bali.Code] = Bali,
            [Bamu.Code] = Bamu,
            [Bass.Code] = Bass,
            [Batk.Code] = Batk,
            [Beng.Code] = Beng,
            [Blis.Code] = Blis,
            [Bopo.Code] = Bopo,
            [Brah.Code] = Brah,
            [Brai.Code] = Brai,
            [Bugi.Code] = Bugi,
            [Buhd.Code] = Buhd,
            [Cakm.Code] = Cakm,
            [Cans.Code] = Cans,
            [Cari.Code] = Cari,
            [Cham.Code] = Cham,
            [Cher.Code] = Cher,
            [Cirt.Code] = Cirt,
            [Copt.Code] = Copt,
            [Cprt.Code] = Cprt,
            [Cyrl.Code] = Cyrl,
            [Cyrs.Code] = Cyrs,
            [Deva.Code] = Deva,
            [Dsrt.Code] = Dsrt,
            [Dupl.Code] = Dupl,
            [Egyd.Code] = Egyd,
            [Egyh.Code] = Egyh,
            [Egyp.Code] = Egyp,
            [Elba.Code] = Elba,
            [Ethi.Code] = Ethi,
            [Geok.Code] = Geok,
            [Geor.Code] = Geor,
            [Glag.Code] = Glag,
            [Goth.Code] = Goth,
            [Gran.Code] = Gran,
            [Grek.Code] = Grek,
            [Gujr.Code] = Gujr,
            [Guru.Code] = Guru,
            [Hang.Code] = Hang,
            [Hani.Code] = Hani,
            [Hano.Code] = Hano,
            [Hans.Code] = Hans,
            [Hant.Code] = Hant,
            [Hebr.Code] = Hebr,
            [Hira.Code] = Hira,
            [Hluw.Code] = Hluw,
            [Hmng.Code] = Hmng,
            [Hrkt.Code] = Hrkt,
            [Hung.Code] = Hung,
            [Inds.Code] = Inds,
            [Ital.Code] = Ital,
            [Java.Code] = Java,
            [Jpan.Code] = Jpan,
            [Jurc.Code] = Jurc,
            [Kali.Code] = Kali,
            [Kana.Code] = Kana,
            [Khar.Code] = Khar,
            [Khmr.Code] = Khmr,
            [Khoj.Code] = Khoj,
            [Knda.Code] = Knda,
            [Kore.Code] = Kore,
            [Kpel.Code] = Kpel,
            [Kthi.Code] = Kthi,
            [Lana.Code] = Lana,
            [Laoo.Code] = Laoo,
            [Latf.Code] = Latf,
            [Latg.Code] = Latg,
            [Latn.Code] = Latn,
            [Lepc.Code] = Lepc,
            [Limb.Code] = Limb,
            [Lina.Code] = Lina,
            [Linb.Code] = Linb,
            [Lisu.Code] = Lisu,
            [Loma.Code] = Loma,
            [Lyci.Code] = Lyci,
            [Lydi.Code] = Lydi,
            [Mand.Code] = Mand,
            [Mani.Code] = Mani,
            [Maya.Code] = Maya,
            [Mend.Code] = Mend,
            [Merc.Code] = Merc,
            [Mero.Code] = Mero,
            [Mlym.Code] = Mlym,
            [Mong.Code] = Mong,
            [Moon.Code] = Moon,
            [Mroo.Code] = Mroo,
            [Mtei.Code] = Mtei,
            [Mymr.Code] = Mymr,
            [Narb.Code] = Narb,
            [Nbat.Code] = Nbat,
            [Nkgb.Code] = Nkgb,
            [Nkoo.Code] = Nkoo,
            [Nshu.Code] = Nshu,
            [Ogam.Code] = Ogam,
            [Olck.Code] = Olck,
            [Orkh.Code] = Orkh,
            [Orya.Code] = Orya,
            [Osma.Code] = Osma,
            [Palm.Code] = Palm,
            [Perm.Code] = Perm,
            [Phag.Code] = Phag,
            [Phli.Code] = Phli,
            [Phlp.Code] = Phlp,
            [Phlv.Code] = Phlv,
            [Phnx.Code] = Phnx,
            [Plrd.Code] = Plrd,
            [Prti.Code] = Prti,
            [Rjng.Code] = Rjng,
            [Roro.Code] = Roro,
            [Runr.Code] = Runr,
            [Samr.Code] = Samr,
            [Sara.Code] = Sara,
            [Sarb.Code] = Sarb,
            [Saur.Code] = Saur,
            [Sgnw.Code] = Sgnw,
            [Shaw.Code] = Shaw,
            [Shrd.Code] = Shrd,
            [Sind.Code] = Sind,
            [Sinh.Code] = Sinh,
            [Sora.Code] = Sora,
            [Sund.Code] = Sund,
            [Sylo.Code] = Sylo,
            [Syrc.Code] = Syrc,
            [Syre.Code] = Syre,
            [Syrj.Code] = Syrj,
            [Syrn.Code] = Syrn,
            [Tagb.Code] = Tagb,
            [Takr.Code] = Takr,
            [Tale.Code] = Tale,
            [Talu.Code] = Talu,
            [Taml.Code] = Taml,
            [Tang.Code] = Tang,
            [Tavt.Code] = Tavt,
            [Telu.Code] = Telu,
            [Teng.Code] = Teng,
            [Tfng.Code] = Tfng,
            [Tglg.Code] = Tglg,
            [Thaa.Code] = Thaa,
            [Thai.Code] = Thai,
            [Tibt.Code] = Tibt,
            [Tirh.Code] = Tirh,
            [Ugar.Code] = Ugar,
            [Vaii.Code] = Vaii,
            [Visp.Code] = Visp,
            [Wara.Code] = Wara,
            [Wole.Code] = Wole,
            [Xpeo.Code] = Xpeo,
            [Xsux.Code] = Xsux,
            [Yiii.Code] = Yiii
        };
}
