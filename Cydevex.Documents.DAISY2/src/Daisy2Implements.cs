/*
 * Derives grouped audio items and chapter text from the parsed NCC, SMIL and text documents of one
 * book. GroupHeadingNavigation flattens every SMIL body in SmilDocuments order and cuts that
 * sequence at the first item each NCC heading points to. GetTextByChapter then walks each group,
 * takes the text links of its SmilText items, and resolves them through GetText into one string
 * per heading. The DirectoryDaisy2 shown here only forwards its calls to this class.
 */
using Cydevex.Documents.DAISY2.MasterSMIL;
using Cydevex.Documents.DAISY2.NCC;
using Cydevex.Documents.SMIL;
using Cydevex.Extensions;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Text;

namespace Cydevex.Documents.DAISY2;

/// <summary>
/// Daisy2ドキュメントから派生する書籍で良く使うと思われるメソッドを提供。
/// </summary>
/// <remarks>
/// Nccをみて、master.smil/smilあたりを頼りに作られたコードをまとめている。
/// </remarks>
internal sealed class Daisy2Implements
{
    public Daisy2Implements(
        NccDocument nccDocument,
        MasterSmilDocument? masterSmilDocument,
        SmilDocument[] smilDocuments,
        TextDocument[] textDocuments)
    {
        NccDocument = nccDocument;
        MasterSmilDocument = masterSmilDocument;
        SmilDocuments = smilDocuments;
        TextDocuments = textDocuments;
    }

    public NccDocument NccDocument { get; }

    public MasterSmilDocument? MasterSmilDocument { get; }

    public SmilDocument[] SmilDocuments { get; }

    public TextDocument[] TextDocuments { get; }

    public IEnumerable<Daisy2Text> GetTextByChapter()
    {
        foreach (var item in GroupHeadingNavigation())
        {
            var heading = item.Key;

            var text = ConsumeTextUrls(item)
                        .ToArray()
                        .Select(GetText)
                        .JoinString();

            // The group before the first matched heading has a null key. It is dropped only when
            // its text is also blank, so stray leading text still comes out with a null name and
            // level.
            if (heading is null && text.IsNullOrWhiteSpace())
            {
                continue;
            }

            yield return new Daisy2Text(heading?.Name, heading?.Level, text);
        }
    }

    public IEnumerable<GroupedSmil> GroupHeadingNavigation()
    {
        var headings = (from item in NccDocument.Navigation.OfType<NccHeading>()
                        select item).ToArray();

        var items = (from file in SmilDocuments from body in file.Body.Flatten() select body).ToArray();

        return GroupHeadingNavigation(headings, items);
    }

    public string GetText(Uri uri)
    {
        // The text document is matched on scheme, host and path only, ignoring letter case, so the
        // query and fragment play no part. An unknown document gives "".
        var match = TextDocuments.FirstOrDefault(x =>
        x.Uri.GetLeftPart(UriPartial.Path).Equals(uri.GetLeftPart(UriPartial.Path), StringComparison.InvariantCultureIgnoreCase));

        if (match is null)
        {
            return "";
        }

        var fragment = uri.Fragment;
        var id = fragment.TrimStart('#');
        if (id.IsNullOrWhiteSpace())
        {
            // With no fragment, items are taken from the start until the first item that is
            // referred to and has a non-blank id.
            return match.Items.TakeWhile(x => !x.Refferd ||
                       (id.Equals(x.Id) || x.Id.IsNullOrWhiteSpace())).Select(x => x.Text)
                       .JoinString();
        }

       // With a fragment, items before the matching id are skipped. The matching item and the
       // following items are kept until the next referred item with a different non-blank id.
       // Example: items a(id p1, referred), b(no id), c(id p2, referred) and "#p1" give the text
       // of a and b.
       return match.Items.SkipWhile(x => !id.Equals(x.Id))
            .TakeWhile(x => id.Equals(x.Id) || !x.Refferd || x.Id.IsNullOrWhiteSpace())
            .Select(x => x.Text)
            .JoinString();
    }

    /// <summary>
    /// Smilのbodyに設定された参照されているTextへのLink先URLを列挙します。
    /// </summary>
    /// <returns></returns>
    private IEnumerable<Uri> ConsumeTextUrls(GroupedSmil groupedSmil)
    {
        foreach (var body in groupedSmil)
        {
            if (body is SmilText)
            {
                // Only SmilText items that are media objects with a non-null SourceRef yield a
                // URL; other items in the group add no text.
                if (body is ISmilMediaObject m &&
                    m.SourceRef() is { } u)
                {
                    yield return u;
                }
            }
        }
    }

    /// <summary>
    /// SmilDocumentを Nccの見出し順で並び替えます
    /// </summary>
    /// <param name="heading"></param>
    /// <param name="items"></param>
    /// <returns></returns>
    internal static IEnumerable<GroupedSmil> GroupHeadingNavigation(
        ReadOnlyMemory<NccHeading> heading,
        ReadOnlyMemory<ISmilItem> items)
    {
        // Headings whose target is not found (index -1) are dropped. The rest are sorted by item
        // position; the sort is stable, so headings at the same position keep NCC order.
        var indics = (from tuple in IndexOf(heading, items)
                      where tuple.Item2 != -1
                      orderby tuple.Item2
                      select tuple).ToArray();

        NccHeading? next = null;
        var nowIndex = 0;
        foreach (var (current, index) in indics)
        {
            // Each group runs from the previous cut to this heading's item. Example: with 10 items
            // and headings at 2 and 6, the groups are (null, 0..2), (h1, 2..6), (h2, 6..10). The
            // first group can be empty, and two headings at one position give the first of them an
            // empty group.
            yield return new GroupedSmil(next, items.Slice(nowIndex, index - nowIndex));

            next = current;
            nowIndex = index;
        }
        // The last heading takes all remaining items. When no heading matched, this is the only
        // group: a null key with every item.
        yield return new GroupedSmil(next, items[nowIndex..]);

    }

    internal static IEnumerable<(NccHeading c, int i)> IndexOf(
        ReadOnlyMemory<NccHeading> heading,
        ReadOnlyMemory<ISmilItem> items)
    {
        for (int i = 0; i < heading.Length; i++)
        {
            yield return (heading.Span[i], IndexOf(items, heading.Span[i]));
        }
    }

    /// <summary>
    /// This is a linear scan, so matching all headings costs headings times items.
    /// </summary>
    internal static int IndexOf(
        ReadOnlyMemory<ISmilItem> items,
        INccNavigation heading)
    {
        if (heading.Href is null)
        {
            return -1;
        }


        for (int i = 0; i < items.Length; i++)
        {
            var item = items.Span[i];

            // The path comparison is ordinal, so it is case-sensitive, unlike the lookup in
            // GetText.
            if (item.BaseUri.AbsolutePath != heading.Reference.AbsolutePath)
            {
                continue;
            }

            // A reference with no fragment selects the first item of that SMIL file.
            if (heading.Reference.Fragment.IsNullOrWhiteSpace())
            {
                return i;
            }

            var id = heading.Reference.Fragment.TrimStart('#');
            if (item.Id == id)
            {
                return i;
            }
        }

        return -1;
    }
}
