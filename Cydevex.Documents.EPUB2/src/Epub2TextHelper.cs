/*
 * Produces chapter texts by grouping a book's text contents under NCX headings, with ruby handled
 * by the given mode. GroupHeadingNavigation flattens the nav map, and Find locates each heading as
 * an index in the text collection using its document path and optional fragment id. GroupContents
 * slices the text sequence between consecutive matched indices. GetTextByChapter then joins each
 * slice into one string per group.
 */
using Cydevex.Documents.EPUB2.Book;
using Cydevex.Documents.EPUB2.Content;
using Cydevex.Documents.NCX;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Text;

namespace Cydevex.Documents.EPUB2;

public static class Epub2TextHelper
{
    public static IEnumerable<Epub2Text> GetTextByChapter(this IEpub2Book self, Epub2RubyMode rubyMode)
    {
        foreach (var grouped in GroupHeadingNavigation(self, rubyMode))
        {
            var heading = grouped.Key;
            string text = grouped.Select(x => x.Text).JoinString();
            // The leading group has no heading, so it takes the NCX document title and its level
            // stays null.
            string title = heading is not null ? heading.FirstLabelText() : self.NcxDocument.DocTitle.Text.Content;
            yield return new Epub2Text(title, heading?.Level, text);
        }
    }

    public static IEnumerable<GroupedContents> GroupHeadingNavigation(this IEpub2Book self, Epub2RubyMode rubyMode)
    {
        var heading = self.NcxDocument.NavMap.Flatten().ToArray();
        var items = new ContentTextCollection(self.Contents, rubyMode);
        return GroupContents(heading, items);
    }

    private static IEnumerable<GroupedContents> GroupContents(ReadOnlyMemory<NcxNavPoint> heading, ContentTextCollection items)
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

            // This always yields one more group than there are matched headings. A heading whose
            // index equals the previous one gets an empty slice before it.
            yield return new GroupedContents(head, items.All[headFrom..index]);

            // 次の見出しのために変数更新
            head = next;
            headTo = index;
            headFrom = headTo;
        }
        
        // 残りを返してあげる
        yield return new GroupedContents(head, items.All[headFrom..]);
    }

    private static IEnumerable<(NcxNavPoint Heading, int Index)> Matching(
        ReadOnlyMemory<NcxNavPoint> heading,
        ContentTextCollection items)
    {
        for (var i = 0; i < heading.Length; i++)
        {
            var search = Find(items, heading.Span[i]);
            yield return (heading.Span[i], search);
        }
    }

    private static int Find(ContentTextCollection items, NcxNavPoint heading)
    {
        // 見出しには必ずファイル指定がある
        string ncxTargetHtml = heading.Content.Source.AbsolutePath;

        // 割り出したファイルで検索する
        var found = items.Document(ncxTargetHtml);
        // The file's range is resolved against the total item count into an offset and length; a
        // length below 1 means the file contributed no items.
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
                    // Uri fragments keep their leading '#', so it is stripped before comparing
                    // with the item id; for example, "#ch2" matches id "ch2". The first matching
                    // item inside the document wins.
                    string fragment = heading.Content.Source.Fragment.TrimStart('#');
                    if (id == fragment) return itemIndex;
                }
            }

            return -1; // 見つからなかった
        }
    }
}
