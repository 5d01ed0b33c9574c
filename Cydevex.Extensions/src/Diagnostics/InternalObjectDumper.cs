/*
 * Writes an indented text tree of an object's public instance fields and properties, and of the
 * items of enumerable objects, into one StringBuilder. DumpElement starts at the root. DumpObject
 * writes one line per value, then recurses through DumpMembers (inside braces) and DumpEnumerable
 * (inside brackets), raising _level inside each block so that Write indents deeper. Recursion
 * stops at _maxNest levels. An object whose hash code was already recorded gets a back-reference
 * line instead of being expanded. The builder and the hash list persist across calls on the same
 * instance until Dispose clears them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.Extensions.Diagnostics;

[Disposable("_d")]
sealed class InternalObjectDumper
    : IDisposable
{
    readonly int _indentSize;
    readonly StringBuilder _stringBuilder;
    /// <summary>
    /// Holds the hash codes of objects that were fully expanded; an object matches on its
    /// GetHashCode value only, not by reference.
    /// </summary>
    readonly List<int> _hashListOfFoundElements;
    /// <summary>
    /// Depth limit: at level 8, DumpObject writes nothing and DumpItem writes a skip marker.
    /// </summary>
    readonly int _maxNest = 8;
    int _level;
    public InternalObjectDumper(int indentSize)
    {
        this._indentSize = indentSize;
        this._stringBuilder = new StringBuilder();
        this._hashListOfFoundElements = new List<int>();
    }

    public string DumpElement(object element, Type t)
    {
        DumpObject(element, t, "root");
        return this._stringBuilder.ToString();
    }

    void DumpObject(object element, Type objectType, string name)
    {
        if (this._level >= _maxNest)
        {
            return;
        }

        if (AlreadyTouched(element))
        {
            Write(objectType.FullName + " " + name + " <-- bidirectional reference found");
            return;
        }

        // The header line is written before the primitive check, so null, strings and value types
        // end here with their formatted value, for example System.Int32 Count = 3.
        Write(string.Format("{0} {1} = {2}", objectType.FullName, name, FormatValue(element)));
        if (element is ValueType || element is string || element == null)
        {
            return;
        }

        // Members are reflected from objectType, which is the declared type of the field or
        // property, so a value held in a field typed object gets an empty brace block and is not
        // itemized.
        DumpMembers(element, objectType);
        if (typeof(IEnumerable).IsAssignableFrom(objectType))
        {
            DumpEnumerable(element, objectType);
        }

        // The hash is recorded only after the subtree is written, so a later sibling or item with
        // the same hash gets the back-reference line, while depth within the subtree is bounded by
        // _maxNest.
        this._hashListOfFoundElements.Add(element.GetHashCode());
    }

    void DumpErrorObject(string name)
    {
        if (this._level >= _maxNest)
        {
            return;
        }

        Write("!Error! " + name + " = " + "!Error!");
    }

    void DumpMembers(object element, Type type)
    {
        MemberInfo[] members = type.GetMembers(BindingFlags.Public | BindingFlags.Instance);
        Write("{");
        this._level++;
        foreach (MemberInfo memberInfo in members)
        {
            DumpMember(element, memberInfo);
        }
        this._level--;
        Write("}");
    }

    void DumpMember(object ownerElement, MemberInfo memberInfo)
    {
        {
            if (memberInfo is not FieldInfo fieldInfo)
            {
                if (memberInfo is not PropertyInfo propertyInfo)
                {
                    return;
                }

                DumpMemberAsProperty(ownerElement, propertyInfo);
            }
            else
            {
                DumpMemberAsField(ownerElement, fieldInfo);
            }
        }
    }

    void DumpMemberAsField(object ownerElement, FieldInfo fieldInfo)
    {
        try
        {
            Type fieldType = fieldInfo.FieldType;
            object value = fieldInfo.GetValue(ownerElement);
            DumpObject(value, fieldType, fieldInfo.Name);
        }
        catch (Exception)
        {
            DumpErrorObject(fieldInfo.Name);
        }
    }

    void DumpMemberAsProperty(object ownerElement, PropertyInfo propertyInfo)
    {
        try
        {
            Type propertyType = propertyInfo.PropertyType;
            object value = null;
            // An indexer can't be read without arguments, so it is dumped with a null value.
            if (propertyInfo.GetIndexParameters().Length == 0)
            {
                value = propertyInfo.GetValue(ownerElement, null);
            }

            DumpObject(value, propertyType, propertyInfo.Name);
        }
        catch (Exception)
        {
            // A getter that throws becomes an !Error! line instead of aborting the whole dump.
            DumpErrorObject(propertyInfo.Name);
        }
    }

    void DumpEnumerable(object enumerable, Type enumerableType)
    {
        Type itemType = GetEnumerableIndexType(enumerableType);
        Write("[");
        this._level++;
        ulong count = 0;
        // count is the zero-based position that is written as each item's name; for example, the
        // third item is named 2.
        foreach (object item in (IEnumerable)enumerable)
        {
            DumpItem(item, itemType, count);
            count++;
        }

        this._level--;
        Write("]");
    }

    void DumpItem(object item, Type t, ulong count)
    {
        if (this._level >= _maxNest)
        {
            Write("MexDepth Skip...");
            return;
        }

        // When the indexer type is object, each non-null item is dumped by its runtime type so
        // that its own members get reflected.
        if (t == typeof(object) && item != null)
        {
            t = item.GetType();
        }

        DumpObject(item, t, count.ToString());
    }

    bool AlreadyTouched(object value)
    {
        if (value == null)
        {
            return false;
        }

        int hash = value.GetHashCode();
        return this._hashListOfFoundElements.Any(x => x == hash);
    }

    void Write(string value)
    {
        // The indent is the level times the indent size; with indentSize 4, a line at level 2 gets
        // 8 spaces.
        var t = new string(' ', this._level * this._indentSize);
        this._stringBuilder.Append(t);
        this._stringBuilder.AppendLine(value);
    }

    static Type GetEnumerableIndexType(Type type)
    {
        try
        {
            // Works out the item type from indexers: first an indexer that takes exactly one int
            // (List<string> gives string), then one that takes a string (Dictionary<string,int>
            // gives int), then any indexer; it returns object when none exists or reflection
            // throws.
            Type type2 = type.GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault((PropertyInfo pp) => pp.GetIndexParameters().Select((ParameterInfo pr) => pr.ParameterType)
                    .SequenceEqual(new Type[]
                    {
                        typeof(int)
                    }))?.PropertyType;
            if (type2 != null)
            {
                return type2;
            }

            type2 = type.GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault((PropertyInfo pp) => pp.GetIndexParameters().Select((ParameterInfo pr) => pr.ParameterType)
                    .SequenceEqual(new Type[]
                    {
                        typeof(string)
                    }))?.PropertyType;
            if (type2 != null)
            {
                return type2;
            }

            PropertyInfo[] array = type.GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where((PropertyInfo p) => p.GetIndexParameters().Length != 0)
                .ToArray();
            return array?.FirstOrDefault()?.PropertyType ?? typeof(object);
        }
        catch (Exception)
        {
            return typeof(object);
        }
    }

    static string FormatValue(object o)
    {
        if (o == null)
        {
            return "null";
        }

        if (o is DateTime)
        {
            // Writes only the date part, in the current culture's short date pattern.
            return ((DateTime)o).ToShortDateString();
        }

        // Strings have to be caught here, before the IEnumerable test below, which would otherwise
        // print them as ...
        if (o is string)
        {
            return string.Format("\"{0}\"", o);
        }

        {
            if (o is char c)
            {
                if (c == '\0')
                {
                    return string.Empty;
                }
            }
        }
        if (o is ValueType)
        {
            return o.ToString() ?? "null";
        }

        if (o is IEnumerable)
        {
            return "...";
        }


        return "{ }";
    }
    #region Discard

    /// <summary>
    /// Called from both Dispose paths to release the accumulated text and the hash list.
    /// </summary>
    void DiscardHugeMember()
    {
        _stringBuilder.Clear();
        _hashListOfFoundElements.Clear();
    }
    #endregion

    #region IDisposable
    [System.Runtime.Serialization.IgnoreDataMember]
    bool disposedValue;
    /// <summary>
    /// 廃棄処理
    /// </summary>
    public void Dispose()
    {
        // このコードを変更しないでください。クリーンアップ コードを 'Dispose(bool disposing)' メソッドに記述します
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
    [System.Runtime.Serialization.IgnoreDataMember]
    readonly System.Reactive.Disposables.CompositeDisposable _d = new();
    /// <summary>
    /// 廃棄処理
    /// </summary>
    void Dispose(bool disposing)
    {
        // disposedValue makes repeated Dispose calls do nothing; DiscardHugeMember runs on the
        // finalizer path too, while _d is disposed only when disposing is true.
        if (!disposedValue)
        {
            if (disposing)
            {
                _d.Dispose();
            }
            DiscardHugeMember();
            disposedValue = true;
        }
    }
    /// <summary>
    /// ファイナライザー
    /// </summary>
    ~InternalObjectDumper()
    {
        // このコードを変更しないでください。クリーンアップ コードを 'Dispose(bool disposing)' メソッドに記述します
        Dispose(disposing: false);
    }

    #endregion IDisposable
}
