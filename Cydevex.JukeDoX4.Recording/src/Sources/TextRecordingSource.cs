/*
 * Turns document text into recording units. Selected chapters, or one text span, are cut into item
 * sources, optionally by the configured splitters. Consecutive sources are then merged into
 * groups, and each group becomes one numbered unit. Grouping compares the chapter property and the
 * split-group number, as chosen by the PerChapter and EnableSplitter flags. One split-group
 * counter object is passed through the splitting, so every splitter piece gets its own number, and
 * the numbers continue across the chapters of one call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Primitives;
using Cydevex.Documents.DataModel;
using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Extensions.Collections;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Text;
using Cydevex.JukeDoX4.Recording.Options;
using Cydevex.JukeDoX4.Recording.Options.Chapter;
using Cydevex.JukeDoX4.Recording.Options.File;
using Cydevex.JukeDoX4.Recording.Options.Splitting;

namespace Cydevex.JukeDoX4.Recording.Sources;

internal static class TextRecordingSource
{
    /// <summary>
    /// Units are numbered from 1 in group order. A group whose sources all fail to convert still
    /// uses up a number, because Create returns null and OfType drops it only afterwards.
    /// </summary>
    public static IEnumerable<RecordingUnit> SplitChapters(IReadOnlyList<TextChapter> checkedChapter,
        OutlineDocumentData documentData, RecordingItemFileProperty fileProperty, RecordingSplitParameter parameter, RecordingDateTime dateTime)
    {
        // Empty groups are removed before numbering, so they take no unit number.
        IEnumerable<IReadOnlyList<TextRecordingItemSource>> itemSources =
            SplitChaptersCore(checkedChapter, documentData.Chapters, fileProperty, parameter)
                .GroupContinue((current, prev) => IsGroup(current, prev, parameter))
                .Where(x => x.Any());
            
        return itemSources.Select((list, i) => Create(list, i, documentData, dateTime)).OfType<RecordingUnit>();
    }
    
    /// <summary>
    /// Same pipeline as SplitChapters, but for a single text span whose chapter property the caller
    /// supplies, so no chapter lookup takes place.
    /// </summary>
    public static IEnumerable<RecordingUnit> SplitText(StringSegment text, OutlineDocumentData documentData,
        RecordingItemFileProperty fileProperty, RecordingItemChapterProperty chapterProperty, RecordingSplitParameter parameter, RecordingDateTime dateTime)
    {
        IEnumerable<IReadOnlyList<TextRecordingItemSource>> itemSources =
            SplitTextCore(text, fileProperty, chapterProperty, parameter)
                .GroupContinue((current, prev) => IsGroup(current, prev, parameter))
                .Where(x => x.Any());
            
        return itemSources.Select((list, i) => Create(list, i, documentData, dateTime)).OfType<RecordingUnit>();
    }

    /// <summary>
    /// Plain-text overload; it differs only in the document type that Create reads the origin and
    /// name from.
    /// </summary>
    public static IEnumerable<RecordingUnit> SplitText(StringSegment text, PlainTextDocumentData documentData,
        RecordingItemFileProperty fileProperty, RecordingItemChapterProperty chapterProperty, RecordingSplitParameter parameter, RecordingDateTime dateTime)
    {
        IEnumerable<IReadOnlyList<TextRecordingItemSource>> itemSources =
            SplitTextCore(text, fileProperty, chapterProperty, parameter).GroupContinue((current, prev) => IsGroup(current, prev, parameter))
                .Where(x => x.Any());
        
        return itemSources.Select((list, i) => Create(list, i, documentData, dateTime)).OfType<RecordingUnit>();
    }
    
    /// <summary>
    /// Decides whether current continues the group of prev. With the splitter off, three different
    /// selected chapters give one unit when PerChapter is false and three units when it is true.
    /// </summary>
    static bool IsGroup(TextRecordingItemSource current, TextRecordingItemSource prev, RecordingSplitParameter parameter)
    {
        switch (parameter)
        {
            case { PerChapter: true, EnableSplitter: true }:
                return current.ChapterProperty == prev.ChapterProperty && current.SplitGroup == prev.SplitGroup;
                
            case { PerChapter: true, EnableSplitter: false }:
                return current.ChapterProperty == prev.ChapterProperty;
                
            // With the splitter on, split-group numbers are not repeated within one call, so each
            // piece becomes a unit of its own.
            case { PerChapter: false, EnableSplitter: true }:
                return current.SplitGroup == prev.SplitGroup;
                
            // Neither flag is set, so every source continues the previous group and the whole
            // input becomes one unit.
            default:
                return true;
        }
    }

    /// <summary>
    /// Sources whose ToRecordingItem yields null are dropped. The file, chapter and text properties
    /// come from the group's first source, and the method returns null when no item is left.
    /// </summary>
    private static RecordingUnit? Create(IReadOnlyList<TextRecordingItemSource> list, int index, IDocumentData documentData, RecordingDateTime dateTime)
    {
        RecordingItem[] items = list.Select(source => source.ToRecordingItem()).OfType<RecordingItem>().ToArray();
        
        if (items.Any())
        {
            // index is zero-based from Select, so the unit number is index + 1.
            return new RecordingUnit(items, 
                documentData.DocumentOrigin, documentData.Name.Value,
                index + 1, dateTime, list[0].FileProperty, list[0].ChapterProperty, list[0].TextProperty, null, null);
        }
        return null;
    }

    static IEnumerable<TextRecordingItemSource> SplitChaptersCore(
        IReadOnlyList<TextChapter> selectedChapters, IReadOnlyList<TextChapter> allChapters, RecordingItemFileProperty fileProperty, RecordingSplitParameter parameter)
    {
        // One counter is shared by all selected chapters, so the numbering runs on from chapter to
        // chapter instead of restarting.
        SplitGroup splitGroup = new SplitGroup();
        
        foreach (TextChapter chapter in selectedChapters)
        {
            foreach (TextRecordingItemSource source in SplitChapterCore(chapter, allChapters, fileProperty, parameter, splitGroup))
            {
                yield return source;
            }
        }
    }

    static IEnumerable<TextRecordingItemSource> SplitChapterCore(TextChapter chapter,
        IReadOnlyList<TextChapter> allChapters, RecordingItemFileProperty fileProperty, RecordingSplitParameter parameter, SplitGroup? splitGroup = null)
    {
        // Callers that pass no counter get a fresh one.
        splitGroup ??= new SplitGroup();

        int index = allChapters.IndexOf(chapter);
        
        // Holds the chapters listed before this one; if the chapter is not in allChapters,
        // TakeWhile returns all of them.
        IReadOnlyList<TextChapter> prevChapters = allChapters.TakeWhile(x => !x.Equals(chapter)).ToReadOnlyList();
        
        RecordingItemChapterProperty chapterProperty = new RecordingItemChapterProperty(chapter, index, prevChapters);
        
        // The string converts implicitly to a StringSegment that covers the whole content.
        string plainText = chapter.ChapterContent.Value;

        foreach (TextRecordingItemSource source in
                 SplitTextCore(plainText, fileProperty, chapterProperty, parameter, splitGroup))
        {
            yield return source;
        }
    }
    
    private static IEnumerable<TextRecordingItemSource> SplitTextCore(StringSegment text,
        RecordingItemFileProperty fileProperty, RecordingItemChapterProperty chapterProp, RecordingSplitParameter parameter, SplitGroup? splitGroup = null)
    {
        splitGroup ??= new SplitGroup();
        
        if (parameter.EnableSplitter)
        {
            foreach ((StringSegment source, int index) in
                     RecordingSplitter.SplitText(text, parameter.Splitters).WithIndex())
            {
                // Only the first piece, at index 0, is flagged as the start of the text.
                yield return new TextRecordingItemSource(
                    source,
                    fileProperty,
                    chapterProp,
                    new RecordingItemTextProperty(source.BeforeSegment()),
                    index == 0,
                    splitGroup.Value);
                
                // Incremented after each yield, so the following piece, and any later chapter,
                // gets the next number: pieces from a counter at n get n, n+1 and n+2.
                splitGroup.Value++;
            }
        }
        else
        {
            // Without the splitter the whole text is one source and the counter does not advance.
            // All chapters in one call therefore share one number, and only the chapter property
            // can separate them.
            yield return new TextRecordingItemSource(
                text,
                fileProperty,
                chapterProp,
                new RecordingItemTextProperty(text.BeforeSegment()),
                true,
                splitGroup.Value);
        }
    }
}
