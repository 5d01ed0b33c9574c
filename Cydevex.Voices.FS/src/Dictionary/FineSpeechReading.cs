/*
 * Keeps a reading as an observable list of character and separator elements, where separators
 * split the list into accent blocks. Every insert, remove, replace or clear rewires the
 * PropertyChanged subscription, reruns FixAll over all blocks and raises TextChanged. When a
 * character's HasAccent changes, the handler finds its block, clears any other accent there and
 * recomputes the pitch flags. CreateReading builds new elements from a string that FixReading has
 * filtered to the allowed characters.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.RegularExpressions;
using Cydevex.Extensions.Collections;
using Cydevex.Extensions.Text;

namespace Cydevex.Voices.FS.Dictionary;

public sealed partial class FineSpeechReading : ObservableCollection<IFineSpeechReadingElement>
{
    /// <summary>
    /// One token is a katakana letter or ー with an optional trailing ’, or a lone ＿; a ’ that does
    /// not follow a letter matches nothing and is dropped.
    /// </summary>
    [GeneratedRegex(@"(?:[\u30A1-\u30FAー]’?)|＿", RegexOptions.ExplicitCapture | RegexOptions.Compiled)]
    private static partial Regex FineSpeechReadingPattern();

    [GeneratedRegex(@"[\u30A1-\u30FA’＿ー]", RegexOptions.ExplicitCapture | RegexOptions.Compiled)]
    private static partial Regex FineSpeechCarSetPattern();

    public static readonly string FineSpeechSeparatorChar = "＿";

    [GeneratedRegex("＿", RegexOptions.ExplicitCapture | RegexOptions.Compiled)]
    private static partial Regex FineSpeechSeparatorCharPattern();

    public event EventHandler? TextChanged;

    public override string ToString()
    {
        return string.Concat(this.Select(e => e.ToString()));
    }

    protected override void InsertItem(int index, IFineSpeechReadingElement item)
    {
        // Subscribing before the insert lets changes that FixAll makes to the new item reach the
        // handler like any other.
        item.PropertyChanged += Item_PropertyChanged;
        base.InsertItem(index, item);
        FixAll();
        TextChanged?.Invoke(this, EventArgs.Empty);
    }

    protected override void RemoveItem(int index)
    {
        this[index].PropertyChanged -= Item_PropertyChanged;
        base.RemoveItem(index);
        FixAll();
        TextChanged?.Invoke(this, EventArgs.Empty);
    }

    protected override void SetItem(int index, IFineSpeechReadingElement item)
    {
        this[index].PropertyChanged -= Item_PropertyChanged;
        item.PropertyChanged += Item_PropertyChanged;
        base.SetItem(index, item);
        FixAll();
        TextChanged?.Invoke(this, EventArgs.Empty);
    }

    protected override void ClearItems()
    {
        // Every item is detached first, because the items can no longer be reached once the base
        // clear has run.
        for (var i = 0; i < Count; i++)
        {
            this[i].PropertyChanged -= Item_PropertyChanged;
        }

        base.ClearItems();
        FixAll();
        TextChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Clearing accents in FixAccent raises HasAccent changes on those elements, so this handler
    /// re-enters once per cleared element, each time rerunning FixPosition and raising TextChanged.
    /// </summary>
    private void Item_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        void OnHasAccentChange(FineSpeechCharReadingElement element)
        {
            if (!Contains(element))
            {
                return;
            }

            var block = GetAccentBlock(element);

            if (block == null)
            {
                return;
            }

            //読みにアクセントをつける
            if (element.HasAccent)
            {
                FixAccent(element, block);
            }

            //読みに発話位置をつける
            FixPosition(block);
            TextChanged?.Invoke(this, EventArgs.Empty);
        }

        if (sender is not FineSpeechCharReadingElement element)
        {
            return;
        }

        if (e.PropertyName == nameof(FineSpeechCharReadingElement.HasAccent))
        {
            OnHasAccentChange(element);
        }
    }

    private ReadOnlyListSegment<IFineSpeechReadingElement>? GetAccentBlock(IFineSpeechReadingElement e)
    {
        return Split(this).FirstOrDefault(l => l.Contains(e));
    }

    /// <summary>
    /// Yields the index ranges between separator elements, without the separators. Example: [ア, イ’,
    /// ＿, ウ] gives (0, 2) and (3, 1). Leading or adjacent separators give zero-length blocks, and a
    /// trailing separator adds no final block.
    /// </summary>
    private static IEnumerable<ReadOnlyListSegment<IFineSpeechReadingElement>> Split(
        IReadOnlyList<IFineSpeechReadingElement> elements)
    {
        if (elements.Count == 0)
        {
            yield break;
        }

        var index = 0;

        for (var i = 0; i < elements.Count; i++)
        {
            var element = elements[i];

            if (element is not FineSpeechCharReadingElement && element is FineSpeechSeparatorReadingElement)
            {
                var length = i - index;

                if (length >= 0)
                {
                    yield return new ReadOnlyListSegment<IFineSpeechReadingElement>(elements, index, length);
                }

                index = i + FineSpeechSeparatorChar.Length;
            }
        }

        var rest = elements.Count - index;

        if (index < elements.Count && rest > 0)
        {
            yield return new ReadOnlyListSegment<IFineSpeechReadingElement>(elements, index, rest);
        }
    }

    /// <summary>
    /// Leaves the given element as the only accented character in its block.
    /// </summary>
    private void FixAccent(IFineSpeechReadingElement element,
        IReadOnlyCollection<IFineSpeechReadingElement> block)
    {
        foreach (var charElement in block.OfType<FineSpeechCharReadingElement>())
        {
            if (charElement != element)
            {
                charElement.HasAccent = false;
            }
        }
    }

    /// <summary>
    /// If the first character is accented, only it is high. Otherwise the first is low, the others
    /// are high up to and including the accented one, and later ones are low. Example: ア イ ウ’ エ
    /// gives low, high, high, low. With no accent, all but the first are high.
    /// </summary>
    private void FixPosition(ReadOnlyListSegment<IFineSpeechReadingElement> block)
    {
        if (block.Count <= 0)
        {
            return;
        }

        //先頭文字がアクセント付き
        if (block[0] is FineSpeechCharReadingElement firstElement && firstElement.HasAccent)
        {
            for (var i = 0; i < block.Count; i++)
            {
                if (block[i] is FineSpeechCharReadingElement charReadingElement)
                {
                    charReadingElement.IsHighPosition = i == 0;
                }
            }

            return;
        }

        var isPos = false;

        for (var i = 0; i < block.Count; i++)
        {
            if (block[i] is FineSpeechCharReadingElement charReadingElement)
            {
                if (i == 0)
                {
                    charReadingElement.IsHighPosition = false;
                }
                else if (charReadingElement.HasAccent == false)
                {
                    if (isPos == false)
                    {
                        charReadingElement.IsHighPosition = true;
                    }
                    else
                    {
                        charReadingElement.IsHighPosition = false;
                    }
                }
                else
                {
                    charReadingElement.IsHighPosition = true;
                    isPos = true;
                }
            }
        }
    }

    private void FixAll()
    {
        var blocks = Split(this);

        foreach (var block in blocks)
        {
            // The first accented character in the block keeps its accent and the others lose
            // theirs.
            var element = block.OfType<FineSpeechCharReadingElement>().FirstOrDefault(e => e.HasAccent);

            if (element != null)
            {
                FixAccent(element, block);
            }

            FixPosition(block);
        }
    }

    public static IEnumerable<IFineSpeechReadingElement> CreateReading(string str)
    {
        var fineSpeechReading = FixReading(str);

        // The outer Select is lazy, so each enumeration of the result creates new element
        // instances.
        return FineSpeechReadingPattern().Matches(fineSpeechReading).Select(m => m.Value).ToArray()
            .Select(CreateElement);

        IFineSpeechReadingElement CreateElement(string e)
        {
            return e switch
            {
                { Length: 1 } when e == FineSpeechSeparatorChar => new FineSpeechSeparatorReadingElement(),
                { Length: 2 } => new FineSpeechCharReadingElement(e, true),
                { Length: 1 } => new FineSpeechCharReadingElement(e),
                _ => throw new ArgumentException()
            };
        }
    }

    /// <summary>
    /// The value goes through KanaEx.ToZenkakuKana, then only the katakana range U+30A1–U+30FA, ’,
    /// ＿ and ー are kept; other characters are removed, not replaced.
    /// </summary>
    public static string FixReading(string value)
    {
        //字種
        return new string(KanaEx.ToZenkakuKana(value).Where(IsInCharSet).ToArray());

        bool IsInCharSet(char ch)
        {
            return ch is >= '\u30A1' and <= '\u30FA' or '’' or '＿' or 'ー';
        }
    }
}
