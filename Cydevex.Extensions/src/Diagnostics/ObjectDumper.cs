using System.Diagnostics;
using System.Text;

using CommunityToolkit.HighPerformance.Buffers;

using Cydevex.Extensions.Diagnostics;

using System.Text.Json;
using System.Text.Encodings.Web;

namespace Cydevex.Extensions.Diagnostics;

/// <summary>
/// ダンプ拡張。
/// </summary>
public static class ObjectDumper
{
    const int _defaultIndent = 4;
    /// <summary>
    /// DEBUG ビルド時のみダンプ文字列化する。
    /// </summary>
    /// <typeparam name="T">対象の型。</typeparam>
    /// <param name="self">対象。</param>
    /// <param name="str">ダンプ文字列の格納先。</param>
    [Conditional("DEBUG")]
    static void TryDump<T>(this T self, ref string str)
    {
        // Because of Conditional("DEBUG"), in other builds the call and its argument evaluation
        // are removed and str keeps its prior value.
        str = Dump(self);
    }
    /// <summary>
    /// ダンプ文字列化する。
    /// </summary>
    /// <typeparam name="T">対象の型。</typeparam>
    /// <param name="element">対象。</param>
    /// <param name="indentSize">インデント幅。</param>
    /// <returns>ダンプ文字列。</returns>
    public static string Dump<T>(T element, int indentSize = _defaultIndent)
    {
        // ダンプに利用するクラスのインスタンスを生成する
        var dump = new InternalObjectDumper(indentSize);
        // ダンプのメソッドを呼び出す
        var type = typeof(T);
        // When T is object, such as a boxed value or an object-typed variable, the runtime type is
        // used so its real members are reflected. A null stays typed as object.
        if (type == typeof(object))
        {
            if (element is not null)
            {
                type = element.GetType();
            }
        }
        return dump.DumpElement(element, type);
    }
    /// <summary>
    /// 型を指定してダンプ文字列化する。
    /// </summary>
    /// <param name="element">対象。</param>
    /// <param name="t">対象の型。</param>
    /// <param name="indentSize">インデント幅。</param>
    /// <returns>ダンプ文字列。</returns>
    public static string Dump(object element, Type t, int indentSize = _defaultIndent)
    {
        // ダンプに利用するクラスのインスタンスを生成する
        var dump = new InternalObjectDumper(indentSize);
        // ダンプのメソッドを呼び出す
        return dump.DumpElement(element, t);
    }
    /// <summary>
    /// JSON 形式でダンプ文字列化する。
    /// </summary>
    /// <typeparam name="T">対象の型。</typeparam>
    /// <param name="element">対象。</param>
    /// <returns>JSON 文字列。</returns>
    public static string DumpJson<T>(T element)
    {
        var type = typeof(T);
        if (type == typeof(object))
        {
            if (element is not null)
            {
                type = element.GetType();
            }
        }
        return DumpJson(element, type);
    }
    /// <summary>
    /// 型を指定して JSON 形式でダンプ文字列化する。
    /// </summary>
    /// <param name="element">対象。</param>
    /// <param name="type">対象の型。</param>
    /// <returns>JSON 文字列。</returns>
    public static string DumpJson(object element, Type type)
    {
        // The pooled buffer starts at 8192 bytes and grows as needed.
        var buffer = new ArrayPoolBufferWriter<byte>(8192);

        using var writer = new Utf8JsonWriter(buffer, new JsonWriterOptions
        {
            Indented = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        });
        var temp = new InternalJsonDumper(writer);
        temp.WriteJson(element, type);
        // Utf8JsonWriter buffers internally, so it must flush before WrittenSpan holds the
        // complete JSON.
        writer.Flush();
        return Encoding.UTF8.GetString(buffer.WrittenSpan);
    }
    /// <summary>
    /// 型を指定して、与えられた Json Writer に指定のネストレベルから書き出す。
    /// </summary>
    public static void DumpJson(object? element, Type type, Utf8JsonWriter writer, int level)
    {
        new InternalJsonDumper(writer, level).WriteJson(element, type);
    }
    /// <summary>
    /// デバッグ用ダンプ。常に空文字列を返す。
    /// </summary>
    /// <typeparam name="T">対象の型。</typeparam>
    /// <param name="self">対象。</param>
    /// <returns>空文字列。</returns>
    public static string DumpOnDebug<T>(this T self)
        => "";
}
