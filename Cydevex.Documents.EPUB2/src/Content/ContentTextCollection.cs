/*
 * Flattens the text-by-id entries of several content documents into one array, in the order the
 * documents are given. For each document it records the index range of its own entries, keyed by
 * the document's absolute path, so a caller can slice All with the Range that Document returns.
 */
namespace Cydevex.Documents.EPUB2.Content;

public sealed record ContentTextCollection
{
    /// <summary>
    ///     textを含むすべての要素, データ
    /// </summary>
    private readonly ReadOnlyMemory<TextById> _everything;

    /// <summary>
    ///     <see cref="ContentTextCollection"/>のコンストラクタ
    /// </summary>
    /// <param name="contents">ElementBuilderから生成したXMLドキュメント</param>
    /// <param name="rubyMode">ルビのデータ</param>
    public ContentTextCollection(IEpub2ContentDocument[] contents, Epub2RubyMode rubyMode)
    {
        // The capacity of 200 entries per document only presizes the list.
        List<TextById> result = new(contents.Length * 200);

        foreach (IEpub2ContentDocument item in contents)
        {
            string path = item.BaseUri.AbsolutePath;
            // Taking the count before and after AddRange gives an end-exclusive range. For
            // example, a first document with 3 entries maps to 0..3, and a next one with 2 entries
            // maps to 3..5.
            int start = result.Count;
            result.AddRange(item.GetTextPerId(rubyMode));
            int end = result.Count;
            // Dictionary.Add throws if two documents share the same absolute path.
            _cache.Add(path, new Range(start, end));
        }

        _everything = result.ToArray();
    }

    /// <summary>
    ///     すべてのテキスト, ID, ルビ
    /// </summary>
    public ReadOnlyMemory<TextById> All => _everything;

    /// <summary>
    /// Field initializers run before the constructor body, so this is not null when the constructor
    /// adds to it.
    /// </summary>
    private readonly Dictionary<string, Range> _cache = new();

    /// <summary>
    ///     指定したファイルのテキスト, ID, ルビを返します
    /// </summary>
    /// <param name="absolutePath">絶対パス</param>
    public Range Document(string absolutePath)
    {
        if (_cache.ContainsKey(absolutePath))
        {
            return _cache[absolutePath];
        }
        else
        {
            // An unknown path gives the empty range 0..0, so slicing All with it yields no
            // entries.
            return new Range(0, 0);
        }
    }
}
