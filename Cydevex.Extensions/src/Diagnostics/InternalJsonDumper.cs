/*
 * Writes a reflection-based description of an object graph into a caller-supplied Utf8JsonWriter.
 * WriteJson opens one JSON object, and WriteObjectContents fills it with the type, a short value
 * and ToString, then recurses through public instance fields and properties and, for enumerables,
 * each item; WriteMembers and DumpEnumerable raise the shared nesting level. Every object or array
 * opened here is closed in a finally block, and errors become "!Error" entries, so one failing
 * getter does not end the dump. The list of written objects lasts for the whole instance, so an
 * object dumped by one WriteJson call is skipped in a later one.
 */
using System.Collections;
using System.Reflection;
using System.Text.Json;

namespace Cydevex.Extensions.Diagnostics;

/// <summary>
/// Json Writer に書き出す
/// public なメンバーだけ走査
/// 無限ループ防止用の判定を入れている
/// </summary>
internal sealed class InternalJsonDumper
{
    private readonly Utf8JsonWriter _jsonWriter;

    /// <summary>
    /// 出力済みの要素のリスト (参照で比較)
    /// </summary>
    private readonly List<Object> _hashListOfFoundElements;

    /// <summary>
    /// Json データのネストレベル
    /// </summary>
    private Int32 _level;

    /// <summary>
    /// 最大ネスト数
    /// </summary>
    private readonly Int32 _maxNest = 8;

    public InternalJsonDumper(Utf8JsonWriter jsonWriter)
    {
        _jsonWriter = jsonWriter;
        // Objects are told apart by reference; values and strings are never counted as written.
        _hashListOfFoundElements = [];
    }

    /// <summary>
    /// Starts at the given nesting level, for writing into a document that is already open.
    /// </summary>
    public InternalJsonDumper(Utf8JsonWriter jsonWriter, Int32 level) : this(jsonWriter)
    {
        // Levels count object depth, not JSON depth: starting at 7 lists the root's members, but
        // each of them is cut with "!Skip" before its own members; starting at 8 or more writes
        // only the root's header strings.
        _level = level;
    }

    /// <summary>
    /// 要素を Json 出力する
    /// </summary>
    /// <param name="element">出力対象</param>
    /// <param name="objectType">出力対象の Type</param>
    public void WriteJson(
        Object? element,
        Type objectType)
    {
        _jsonWriter.WriteStartObject();

        try
        {
            WriteObjectContents(element, objectType);
        }
        finally
        {
            _jsonWriter.WriteEndObject();
        }
    }

    /// <summary>
    /// 指定したオブジェクト照会の Json 化
    /// </summary>
    /// <param name="element">出力対象</param>
    /// <param name="objectType">出力対象の Type</param>
    private void WriteObjectContents(Object? element, Type objectType)
    {
        try
        {
            // Json プロパティに 型 と 値（簡潔な文字列表現） を出力
            _jsonWriter.WriteString("!Type", objectType.FullName);
            // The three header strings come before the depth and repeat checks, so even a skipped
            // element shows its type, short value and ToString.
            _jsonWriter.WriteString("!FormatValue", FormatValue(element));
            _jsonWriter.WriteString("!ToString()", element?.ToString() ?? "null");

            if (_level >= _maxNest)
            {
                _jsonWriter.WriteString("!Skip", "over max nest");
                return;
            }

            // The list holds only objects whose contents are finished (see the finally below), so
            // a reference back to an ancestor still being written is not caught here and is cut by
            // the nesting limit instead.
            if (AlreadyTouched(element))
            {
                _jsonWriter.WriteString("!Skip", "bidirectional reference found");
                return;
            }

            switch (element)
            {
                // Boxed structs end here too, so a struct's fields are never walked; a DateTime or
                // a user struct is described only by its header strings.
                case ValueType:
                case string:
                case null:
                    // 値型・文字列・null は 内容出力しない
                    return;
            }

            WriteMembers(element, objectType);

            // The check uses the declared type: a property typed object that holds a list gets
            // neither members nor items, since object has no public instance fields or properties.
            if (typeof(IEnumerable).IsAssignableFrom(objectType))
            {
                DumpEnumerable(element, objectType);
            }
        }
        catch (Exception ex)
        {
            _jsonWriter.WriteString("!Error", ex.Message);
        }
        finally
        {
            // Recording runs after the contents, and also after a skip or an error; boxed values
            // and strings are never recorded, so equal numbers or repeated strings are never
            // flagged as repeats.
            if (element is not (null or ValueType or string))
            {
                _hashListOfFoundElements.Add(element);
            }
        }
    }

    /// <summary>
    /// 指定した要素の Public Field と Public Property 情報をJson化する
    /// Public Field、Public Property を走査対象とする
    /// Field は Public メンバーからフィルタリングし、Property は Getter から
    /// </summary>
    /// <param name="element">出力対象</param>
    /// <param name="type">出力対象の Type</param>
    private void WriteMembers(Object? element, Type type)
    {
        // GetMembers also returns methods, constructors, events and nested types, which the switch
        // ignores; inherited public members are included.
        var members = type.GetMembers(BindingFlags.Public | BindingFlags.Instance);

        _level++;

        foreach (var member in members)
        {
            switch (member)
            {
                case FieldInfo fieldInfo:
                    DumpMemberAsField(element, fieldInfo);

                    break;
                case PropertyInfo propertyInfo:
                    DumpMemberAsProperty(element, propertyInfo);

                    break;
            }
        }

        _level--;
    }

    private void DumpMemberAsField(
        Object? ownerElement,
        FieldInfo fieldInfo)
    {
        _jsonWriter.WritePropertyName(fieldInfo.Name);
        _jsonWriter.WriteStartObject();

        try
        {
            _jsonWriter.WriteString("!MemberType", "Field");

            // Each field becomes a nested object holding "!MemberType" plus the contents, typed by
            // the declared field type rather than the value's runtime type.
            WriteObjectContents(fieldInfo.GetValue(ownerElement), fieldInfo.FieldType);
        }
        catch (Exception ex)
        {
            _jsonWriter.WriteString("!Error", ex.Message);
        }
        finally
        {
            _jsonWriter.WriteEndObject();
        }
    }

    private void DumpMemberAsProperty(
        Object? ownerElement,
        PropertyInfo propertyInfo)
    {
        _jsonWriter.WritePropertyName(propertyInfo.Name);
        _jsonWriter.WriteStartObject();

        try
        {
            _jsonWriter.WriteString("!MemberType", "Property");

            var type = propertyInfo.PropertyType;

            // Property がインデックスプロパティの場合は値を取得ことができないので例外を出さない
            if (propertyInfo.GetIndexParameters().Length == 0)
            {
                // A throwing getter reaches the catch wrapped in TargetInvocationException, so
                // "!Error" carries that wrapper's message rather than the getter's.
                WriteObjectContents(propertyInfo.GetValue(ownerElement, null), type);
            }
            else
            {
                _jsonWriter.WriteString("!Type", type.FullName);
                _jsonWriter.WriteString("!Message", "Index Property");
            }
        }
        catch (Exception ex)
        {
            _jsonWriter.WriteString("!Error", ex.Message);
        }
        finally
        {
            _jsonWriter.WriteEndObject();
        }
    }

    private void DumpEnumerable(Object enumerable, Type enumerableType)
    {
        var itemType = GetEnumerableIndexType(enumerableType);
        _jsonWriter.WritePropertyName("IEnumerable");
        _jsonWriter.WriteStartArray();

        try
        {
            // 背景：Json は XML と違い、Json 配列内にプロパティを入れる事ができない
            // そのため、インデックス(!Index) の 描画を配列の各要素に出力する

            // IEnumerable の Count 数を数える
            // Count プロパティはインデックスプロパティのためもっと汎用的な方法で走査する
            var count = 0UL;

            var enumerableElements = (IEnumerable)enumerable;
            _level++;
            foreach (var item in enumerableElements)
            {
                WriteEnumerableElement(item, itemType, count);
                count++;
            }

            _level--;
        }
        finally
        {
            _jsonWriter.WriteEndArray();
        }
    }

    private void WriteEnumerableElement(Object item, Type t, ulong count)
    {
        _jsonWriter.WriteStartObject();

        try
        {
            _jsonWriter.WriteNumber("!Index", count);
            // An Object item type, which is also the fallback when no indexer exists, is replaced
            // by the runtime type: a List<object> holding 5 reports System.Int32.
            t = t == typeof(Object) ? item.GetType() : t;
            WriteObjectContents(item, t);
        }
        catch (Exception ex)
        {
            _jsonWriter.WriteString("!Error", ex.Message);
        }
        finally
        {
            _jsonWriter.WriteEndObject();
        }
    }

    private Boolean AlreadyTouched(Object? value)
    {
        if (value == null)
            return false;

        // A linear scan by reference, so records and other types with value equality are still
        // told apart, and each check costs time in proportion to the objects written so far.
        return _hashListOfFoundElements.Any(x => ReferenceEquals(x, value));
    }

    /// <summary>
    /// 指定した型が持つインデックスプロパティの型を取得(戻り値型)
    /// </summary>
    /// <param name="type">対象の型</param>
    /// <returns>インデックスプロパティの型</returns>
    private static Type GetEnumerableIndexType(Type type)
    {
        try
        {
            // インデックスプロパティの走査
            // int または string での走査に合致するものを戻す
            var intType = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(pp => pp.GetIndexParameters().Select(pr => pr.ParameterType)
                    .SequenceEqual(new[] { typeof(int) }))?.PropertyType;

            if (intType != null)
            {
                return intType;
            }

            var strType = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(pp => pp.GetIndexParameters().Select(pr => pr.ParameterType)
                    .SequenceEqual(new[] { typeof(string) }))?.PropertyType;

            if (strType != null)
            {
                return strType;
            }

            var result = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetIndexParameters().Length != 0).ToArray()
                .FirstOrDefault()?.PropertyType;

            return result ?? typeof(Object);
        }
        catch (Exception)
        {
            // Any reflection failure falls back to Object, which makes each item report its
            // runtime type.
            return typeof(Object);
        }
    }

    private static String FormatValue(Object? o)
    {
        if (o == null)
        {
            return "null";
        }

        switch (o)
        {
            // DateTime is matched before ValueType so it shows only its short date in the current
            // culture, dropping the time of day.
            case DateTime time:
                var t = time;
                return t.ToShortDateString();
            // String is matched before IEnumerable, since string implements it and would otherwise
            // show as "...".
            case string s:
                return s;
            case char and '\0': // Type of nul
                return String.Empty;
            case ValueType:
                return o.ToString() ?? "default";
            case IEnumerable:
                return "...";
            default:
                return "{ }";
        }
    }
}
