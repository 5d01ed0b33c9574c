/*
 * Splits a book's content elements into chunks that each start at an NCX navigation heading. The
 * nav map is flattened, and Find turns each heading into an index in the content collection.
 * Unmatched headings are dropped and the rest are sorted by index. GroupContents then cuts the
 * elements between consecutive indices, pairing each slice with the heading that starts it.
 */
using Cydevex.Documents.EPUB2.Book;
using Cydevex.Documents.EPUB2.Content;
using Cydevex.Documents.NCX;
using Cydevex.Extensions.Text;

namespace Cydevex.Documents.EPUB2;

public static class Epub2Helper
{
    public static IEnumerable<GroupedElements> GroupHeadingNavigation(this IEpub2Book self)
    {
        var heading = self.NcxDocument.NavMap.Flatten().ToArray();
        var items = new ContentElementCollection(self.Contents);
        return GroupContents(heading, items);
    }

    private static IEnumerable<GroupedElements> GroupContents(ReadOnlyMemory<NcxNavPoint> heading,
        ContentElementCollection items)
    {
        // 検索結果のみに絞りつつソートしておく
        var matching = Matching(heading, items)
            .Where(x => x.Index != -1)
            .OrderBy(x => x.Index)
            .ToArray();

        NcxNavPoint? head = null;
        int headFrom = 0;
        int headTo;
        for (var i = 0; i < matching.Length; i++)
        {
            var (next, index) = matching[i];

            // The first slice has a null heading and holds the elements before the first matched
            // heading, so it is empty when that heading sits at index 0. For 10 items matched at 0
            // and 4, the groups are (null, 0..0), (h1, 0..4) and (h2, 4..10). Headings sharing an
            // index produce empty slices, and because OrderBy is stable they keep nav-map order.
            yield return new GroupedElements(head, items.All[headFrom..index]);

            // 次の見出しのために変数更新
            head = next;
            headTo = index;
            headFrom = headTo;
        }

        // 残りを返してあげる
        yield return new GroupedElements(head, items.All[headFrom..]);
    }

    private static IEnumerable<(NcxNavPoint Heading, int Index)> Matching(
        ReadOnlyMemory<NcxNavPoint> heading,
        ContentElementCollection items)
    {
        for (var i = 0; i < heading.Length; i++)
        {
            var search = Find(items, heading.Span[i]);
            yield return (heading.Span[i], search);
        }
    }

    private static int Find(ContentElementCollection items, NcxNavPoint heading)
    {
        // 見出しには必ずファイル指定がある
        string ncxTargetHtml = heading.Content.Source.AbsolutePath;

        // 割り出したファイルで検索する
        var found = items.Document(ncxTargetHtml);
        // The document's range is resolved against the total element count into a start offset and
        // length.
        var (skip, count) = found.GetOffsetAndLength(items.All.Length);

        if (count < 1) return -1; // 見つかってない

        if (heading.Content.Source.Fragment.IsNullOrWhiteSpace())
        {
            // フラグメント指定がない場合は文書の先頭
            return skip;
        }
        else
        {
            // フラグメント指定がある場合は
            // 該当文書内でIDが一致するものを探す
            int to = skip + count;
            for (var itemIndex = skip; itemIndex < to; itemIndex++)
            {
                var item = items.All.Span[itemIndex];
                if (item.Id is {} id)
                {
                    string fragment = heading.Content.Source.Fragment.TrimStart('#');
                    if (id == fragment) return itemIndex;
                }
            }

            return -1; // 見つからなかった
        }
    }
}
