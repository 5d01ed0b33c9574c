/*
 * Turns a PDF opened with PdfPig into plain text. Words are pulled page by page with a selectable
 * extractor and their letters are concatenated in sequence. A chain of LetterMoveDetector objects
 * compares each letter with the one before it to decide where line breaks go. The same word array
 * is regrouped per page and, when enabled, split across the flattened outline by matching each
 * word against a bookmark destination's area. Info-dictionary and XMP metadata are read when
 * requested, and all results are materialized into arrays before the opened document is disposed.
 */
using System.Text;
using System.Xml.Linq;
using Microsoft.Extensions.Logging;
using Cydevex.Documents.DataModel.Metadata;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Text;
using Cydevex.SourceGenerators.Logging;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Exceptions;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.DocumentLayoutAnalysis;
using UglyToad.PdfPig.DocumentLayoutAnalysis.WordExtractor;
using UglyToad.PdfPig.Outline;
using UglyToad.PdfPig.Outline.Destinations;
using UglyToad.PdfPig.Util;
using UtfUnknown;
using BookmarkNode = UglyToad.PdfPig.Outline.BookmarkNode;
namespace Cydevex.Documents.PDF;

[Logging("StaticLogger", "_logger")]
public static partial class PdfReader
{
    /// <summary>
    /// Passed as PdfPig's parsing logger on every open, so library diagnostics go through this
    /// class's logger.
    /// </summary>
    private static readonly LogInterop Interop=new LogInterop(Cydevex.Extensions.Logging.LogManager.CreateLogger(nameof(PdfReader)));
     /// <summary>
     /// Probes encryption by opening without a password. Only PdfPig's encrypted-document exception
     /// yields true; any other open failure, such as a missing or unreadable file, yields false, as
     /// does a successful open.
     /// </summary>
     public static bool IsEncrypted(string path)
    {
        try
        {
            // The document is disposed at once, because only whether opening throws matters here.
            using var pdfDocument = PdfDocument.Open(path, new ParsingOptions{Logger=Interop});
        }
        catch (PdfDocumentEncryptedException ) {
            return true;
        }
        catch (Exception)
        {
            return false;
        }
       
        
        return false;
    }
    /// <summary>
    /// Returns true only when the file opens with this password; any exception, encryption-related
    /// or not, gives false.
    /// </summary>
    public static bool IsPasswordValid(string pdf, string password)
    {
        try
        {
            
            using var pdfDocument = PdfDocument.Open(pdf, new ParsingOptions{Password = password,Logger=Interop});
        }
        catch (PdfDocumentEncryptedException ) {
                        
            return false;
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }

    
    /// <summary>
    /// Opens the file, reads it fully and disposes the document before returning. A null password
    /// is replaced with an empty one.
    /// </summary>
    public static PdfDocumentData Read(string path, string? password=null,PdfLoadSetting? option=null)
    {
        password ??= string.Empty;
        using var pdfDocument = PdfDocument.Open(path, new ParsingOptions{Password = password,Logger=Interop});
        // The overload below converts every deferred sequence to an array, so nothing reads the
        // document after this using scope ends.
        return Read(pdfDocument, option);
    }

    /// <summary>
    /// Default settings are used when option is null. The word array is built once and shared by
    /// page text and bookmark matching, so both see the same word positions.
    /// </summary>
    public static PdfDocumentData Read(PdfDocument document, PdfLoadSetting? option = null)
    {
        option ??= new();
        // ToArray matters here: GetWords is deferred, and enumerating it again would re-extract
        // every page. The positions in this array are the indexes that WordBookmarkIndex stores.
        var words = GetWords(document,option.WordExtractor).ToArray();
        
        var pages = Page(words).ToArray();
        var bookMarks = TryBookMarks(document, option,words);
        // When metadata reading is off, an empty array is stored rather than null.
        var metadata=option.ReadMetadata?ReadMetadata(document).ToArray():[];
        return new PdfDocumentData(words, pages, bookMarks,metadata);
    }

    private static IEnumerable<IMetadata> ReadMetadata(PdfDocument document)
    {
        // Info-dictionary entries come first, followed by any XMP entries.
        return PdfMetadata(document).Concat(XmpMetadata(document));
    }

    /// <summary>
    /// Yields exactly eight entries with these fixed keys, in this order, whatever the document
    /// sets.
    /// </summary>
    private static IEnumerable<IMetadata> PdfMetadata(PdfDocument document)
    {
        yield return new PdfMetadata("Title",document.Information.Title);
            yield return new PdfMetadata("Author",document.Information.Author);
            yield return new PdfMetadata("Subject",document.Information.Subject);
            yield return new PdfMetadata("Keywords",document.Information.Keywords);
            yield return new PdfMetadata("Creator",document.Information.Creator);
            yield return new PdfMetadata("Producer",document.Information.Producer);
            yield return new PdfMetadata("CreationDate",document.Information.CreationDate);
            yield return new PdfMetadata("ModifiedDate",document.Information.ModifiedDate);

    }

    private static IEnumerable<IMetadata> XmpMetadata(PdfDocument document)
    {
        // A document without an XMP stream contributes no entries.
        if (document.TryGetXmpMetadata(out var xmpMetadata))
        {
            var bytes = xmpMetadata.GetXmlBytes().ToArray();
            // The charset of the XMP bytes is detected, with UTF-8 as the fallback when detection
            // gives nothing. The decoded string is then parsed as XML, so malformed XMP throws
            // here.
            var result = CharsetDetector.DetectFromBytes(bytes);
            var encoding = result?.Detected?.Encoding ?? new UTF8Encoding();
            var str = encoding.GetString(bytes);

            return Xmp.ReadMetadata(XDocument.Parse(str));
        }

        return [];
    }

    /// <summary>
    /// Returns an empty array when bookmark reading is disabled or the outline has no nodes.
    /// Otherwise it returns one entry per node, possibly preceded by a leading untitled entry.
    /// </summary>
    private static PdfBookMark[] TryBookMarks(PdfDocument document, PdfLoadSetting option, PdfWord[] words)
    {
        if (!option.ReadBookmark)
            return [];
        var bookmarkNodes = GetBookmarkNode(document).ToArray();
        return bookmarkNodes is not { Length: > 0 }
            ? []
            : Bookmarks(bookmarkNodes, words).ToArray();
   
    }

    /// <summary>
    /// Flattens the outline tree into one sequence via DepthFirstEnumerate over Children. A node's
    /// position in this sequence is the bookmark index used when assigning words.
    /// </summary>
    internal static IEnumerable<BookmarkNode> GetBookmarkNode(PdfDocument document)
    {
        if (document.TryGetBookmarks(out var bookmarks))
        {
            foreach (var node in bookmarks.Roots.DepthFirstEnumerate(n => n.Children))
            {
                yield return node;
            }
        }
    }

    private static IEnumerable<PdfBookMark> Bookmarks(BookmarkNode[] bookmarkNodes, PdfWord[] pdfWords)
    {
        var wordsBookmarkIndexes = WordBookmarkIndex(bookmarkNodes,pdfWords);
        // If the first word belongs to no bookmark, a level 0 untitled entry is emitted first. It
        // gathers every word with index -1, not only those before the first bookmark, and is
        // dropped when its text is blank. With no words at all, FirstOrDefault gives 0, so this
        // entry is skipped.
        switch (wordsBookmarkIndexes.FirstOrDefault())
        {
            case -1:
            {
                var pdfBookmark= CreateBookmark(wordsBookmarkIndexes,pdfWords,-1, 0,string.Empty);
                if(!pdfBookmark.Text.IsNullOrWhiteSpace())
                    yield return pdfBookmark;
                break;
            }
        }
        
        // One entry per outline node, in flattened order, even when no word matched it; its text
        // is then empty, as for nodes that are not DocumentBookmarkNode.
        for (var bookmarkIndex=0;bookmarkIndex<bookmarkNodes.Length;bookmarkIndex++)
        {
            yield return CreateBookmark(wordsBookmarkIndexes,pdfWords, bookmarkIndex, bookmarkNodes[bookmarkIndex].Level,bookmarkNodes[bookmarkIndex].Title);
        }
    }

    /// <summary>
    /// Maps each word to the index of the outline node it falls under, with -1 meaning none. Nodes
    /// are visited in order and later matches overwrite earlier ones, so a word matching several
    /// destinations goes to the last of them. For example, with two XYZ bookmarks on page 3 with
    /// tops 700 and 400, a word whose top is 350 matches both and ends up assigned to the second.
    /// </summary>
    private static int[] WordBookmarkIndex(BookmarkNode[] bookmarkNodes, PdfWord[] pdfWords)
    {
        var wordsBookmarkIndex = new int[pdfWords.Length];
        for (var i = 0; i < wordsBookmarkIndex.Length; i++)
        {
            // Every word starts as unassigned.
            wordsBookmarkIndex[i] = -1;
        }
        for (var i = 0; i < bookmarkNodes.Length; i++)
        {
            // Only nodes with an in-document destination can claim words; other node types leave
            // the array untouched.
            if (bookmarkNodes[i] is DocumentBookmarkNode bm)
            {
                for (var j = 0; j < wordsBookmarkIndex.Length; j++)
                {
                    if (bm.PageNumber == pdfWords[j].PageNum)
                    {
                        var matched = GetBookmarkPosition(bm, pdfWords[j]);
                        

                        if (matched)
                        {
                            wordsBookmarkIndex[j] = i;
                        }
                    }
                }
            }
        }

        return wordsBookmarkIndex;
    }

    /// <summary>
    /// Collects, in word order, the words whose assigned index equals bookmarkIndex, and joins them
    /// with the same line-break logic used for page text.
    /// </summary>
    private static PdfBookMark CreateBookmark(
        int[] bookmarkIndexes, PdfWord[] pdfWords, int bookmarkIndex, int level, string title)
    {
        IEnumerable<Word> ExtractWord()
        {
            for (var i = 0; i < pdfWords.Length; i++)
            {
                if (bookmarkIndexes[i] == bookmarkIndex)
                    yield return pdfWords[i].Word;
                
            }

        }

        var text = WordTextJoiner(ExtractWord());

        
        return new PdfBookMark(text, level, title);
    }

    /// <summary>
    /// Dispatches on the destination kind; any other kind matches no word.
    /// </summary>
    private static bool GetBookmarkPosition(DocumentBookmarkNode bm, PdfWord pdfWord)
    {
        return bm.Destination.Type switch
        {
            ExplicitDestinationType.XyzCoordinates => GetWordIndexXyz(bm, pdfWord),
            ExplicitDestinationType.FitPage => GetWordIndexFitPage(bm, pdfWord),
            ExplicitDestinationType.FitHorizontally => GetWordIndexFitHorizontally(bm, pdfWord),
            ExplicitDestinationType.FitVertically => GetWordIndexFitVertically(bm, pdfWord),
            ExplicitDestinationType.FitRectangle => GetWordIndexFitRectangle(bm, pdfWord),
            ExplicitDestinationType.FitBoundingBox => GetWordIndexFitBoundingBox(bm, pdfWord),
            ExplicitDestinationType.FitBoundingBoxHorizontally => GetWordIndexFitBoundingBoxHorizontally(bm, pdfWord),
            ExplicitDestinationType.FitBoundingBoxVertically => GetWordIndexFitBoundingBoxVertically(bm, pdfWord),
            _ => false
        };
    }

    /// <summary>
    /// A word matches when its left edge lies strictly right of the destination's left and its top
    /// is at or below the destination's top. A missing left defaults to 0 and a missing top to
    /// int.MaxValue, so an XYZ destination with neither set claims every word on its page whose
    /// left edge is above 0.
    /// </summary>
    private static bool GetWordIndexXyz(DocumentBookmarkNode bm, PdfWord pdfWord)
    {
        var left = Convert.ToDouble(bm.Destination.Coordinates.Left ?? 0);
        var top = Convert.ToDouble(bm.Destination.Coordinates.Top ?? int.MaxValue);
        if ( pdfWord.PageNum == bm.PageNumber)
        {
            var rectangle=pdfWord.Word.BoundingBox;
            var leftMatch =rectangle.Left > left;
            var topMatch = rectangle.Top <= top;
            if (leftMatch && topMatch)
            {
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// Fit-page destinations claim every word on their page.
    /// </summary>
    private static bool GetWordIndexFitPage(DocumentBookmarkNode bm, PdfWord pdfWord)
    {
        if (pdfWord.PageNum == bm.PageNumber)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Only the top bound is checked, so a missing top claims the whole page.
    /// </summary>
    private static bool GetWordIndexFitHorizontally(DocumentBookmarkNode bm, PdfWord pdfWord){
        var top = Convert.ToDouble(bm.Destination.Coordinates.Top ?? int.MaxValue);
        if ( pdfWord.PageNum == bm.PageNumber)
        {
            if (pdfWord.Word.BoundingBox.Top <= top)
            {
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// Only the left bound is checked, with 0 as the default.
    /// </summary>
    private static bool GetWordIndexFitVertically(DocumentBookmarkNode bm, PdfWord pdfWord)
    {
        var left = Convert.ToDouble(bm.Destination.Coordinates.Left ?? 0);
        if ( pdfWord.PageNum == bm.PageNumber)
        {
            if (pdfWord.Word.BoundingBox.Left > left)
            {
                return true;
            }
        }
        return false;
    }
    
    
    /// <summary>
    /// The word must lie inside the destination rectangle: left and right bounds are exclusive, top
    /// and bottom bounds inclusive. Missing sides default to 0 or int.MaxValue, so they barely
    /// restrict the match.
    /// </summary>
    private static bool GetWordIndexFitRectangle (DocumentBookmarkNode bm, PdfWord pdfWord)
    {
        var left = Convert.ToDouble(bm.Destination.Coordinates.Left ?? 0);
        var top = Convert.ToDouble(bm.Destination.Coordinates.Top ?? int.MaxValue);
        var right = Convert.ToDouble(bm.Destination.Coordinates.Right ?? int.MaxValue);
        var bottom = Convert.ToDouble(bm.Destination.Coordinates.Bottom ?? 0);
        if (pdfWord.PageNum == bm.PageNumber)
        {
            var rectangle = pdfWord.Word.BoundingBox;
            var leftMatch = rectangle.Left > left;
            var topMatch = rectangle.Top <= top;
            var rightMatch = rectangle.Right < right;
            var bottomMatch = rectangle.Bottom >= bottom;
            if (leftMatch && topMatch&&rightMatch&bottomMatch)
            {
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// As with fit-page, any word on the destination's page matches.
    /// </summary>
    private static bool GetWordIndexFitBoundingBox( DocumentBookmarkNode bm, PdfWord pdfWord)
    {
        if (pdfWord.PageNum == bm.PageNumber)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same top-only test as FitHorizontally.
    /// </summary>
    private static bool GetWordIndexFitBoundingBoxHorizontally(DocumentBookmarkNode bm, PdfWord pdfWord)
    {
        var top = Convert.ToDouble(bm.Destination.Coordinates.Top ?? int.MaxValue);
        if ( pdfWord.PageNum == bm.PageNumber)
        {
            if (pdfWord.Word.BoundingBox.Top <= top)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Same left-only test as FitVertically.
    /// </summary>
    private static bool GetWordIndexFitBoundingBoxVertically(DocumentBookmarkNode bm, PdfWord pdfWord)
    {
        var left = Convert.ToDouble(bm.Destination.Coordinates.Left ?? 0);
        if ( pdfWord.PageNum == bm.PageNumber)
        {
            if (pdfWord.Word.BoundingBox.Left > left)
            {
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// Pages are ordered by number. A page with no extracted words produces no PdfPage, so page
    /// numbers can skip.
    /// </summary>
    private static IEnumerable<PdfPage> Page(PdfWord[] words)
    {
        var pageWords = words.GroupBy(x=>x.PageNum).OrderBy(x=>x.Key);
        foreach(var pageWord in pageWords)
        {
           
            var pageWordString = WordTextJoiner(pageWord.Select(x=>x.Word));
            yield return new PdfPage(pageWordString, pageWord.Key);

        }

    }

    /// <summary>
    /// Lazily yields each extracted word tagged with its page number, in page order.
    /// </summary>
    private static IEnumerable<PdfWord> GetWords(PdfDocument pdfDocument, WordExtractor extractor)
    {
       
        foreach (var page in pdfDocument.GetPages())
        {
            
            foreach (var word in ExtractPageWords(page, extractor))
            {
                yield return new PdfWord(page.Number, word);
            }
        }

       
    }


    /// <summary>
    /// DataOrder wraps each letter as its own Word, keeping content-stream order without grouping.
    /// Unlisted values fall back to nearest-neighbour extraction.
    /// </summary>
    private static IEnumerable<Word> ExtractPageWords(Page page, WordExtractor extractor)
    {
        return extractor switch
        {
            WordExtractor.NearestNeighbour => page.GetWords(NearestNeighbourWordExtractor.Instance),
            WordExtractor.PdfPigDefault => page.GetWords(),
            WordExtractor.DataOrder => page.Letters.Select(x => new Word([x])),
            _ => page.GetWords(NearestNeighbourWordExtractor.Instance),
        };
    }

    /// <summary>
    /// Letters are appended without spaces inserted between words. A newline is written before a
    /// letter when its detector reports IsNewLine or Jumped, and a whitespace letter at that point
    /// is dropped. The first letter has no detector and is appended as is.
    /// </summary>
    private static string WordTextJoiner(IEnumerable<Word> words)
    {
        var orderResult=Order(words).ToArray();
        var nextLine=new StringBuilder();
        foreach (var letterPackage in orderResult)
        {
            if (letterPackage.Detector?.IsNewLine==true)
            {
                nextLine.AppendLine(string.Empty);
                if(letterPackage.Letter.Value.IsNullOrWhiteSpace())
                    continue;
                
            }else if (letterPackage.Detector?.Jumped == true)
            {
                nextLine.AppendLine(string.Empty);
                if(letterPackage.Letter.Value.IsNullOrWhiteSpace())
                    continue;
            }

            nextLine.Append(letterPackage.Letter.Value);
        }

        return nextLine.ToString();
    }
    
    
    /// <summary>
    /// Flattens words into letters and pairs each letter with a detector comparing it to the letter
    /// before. Detectors are chained, so each one can consult the previous step's flow state.
    /// </summary>
    private static IEnumerable<LetterPackage> Order(IEnumerable<Word> words) {
       
        Letter? prevLetter=null;
        LetterMoveDetector? prevDetector=null;
        foreach (var letter in words.SelectMany(x => x.Letters)) {
            if (prevLetter == null) {
                yield return new(letter, null);
                prevLetter = letter;
                continue;
            }

            
            var detector = prevDetector == null
                ? new LetterMoveDetector(prevLetter, letter, null)
                : new LetterMoveDetector(prevLetter, letter, prevDetector);
            
            yield return new(letter, detector);
            prevLetter = letter;
            prevDetector = detector;
        }
    }

    /// <summary>
    /// Pairs a letter with the movement detector computed against its predecessor; the detector is
    /// null for the first letter.
    /// </summary>
    private sealed record LetterPackage(Letter Letter, LetterMoveDetector? Detector);
}

/// <summary>
/// determine whether the next letter has moved
/// may used for new line detector or other markup detector
/// </summary>
public sealed class LetterMoveDetector
{
    /// <summary>
    /// Compares a letter's baseline start with its predecessor's. Horizontal moves are measured
    /// against the smaller expected whitespace width and vertical moves against 0.9 of the smaller
    /// rounded point size. The properties derived from these values decide flow and line breaks.
    /// </summary>
    public LetterMoveDetector(Letter previous, Letter current,LetterMoveDetector? prevDetector = null)
    {
        Previous = previous;
        Current = current;
        PrevDetector = prevDetector;


        // Point sizes are rounded to whole numbers before they form the vertical threshold.
        PointSizePrevious = (int)Math.Round(previous.PointSize);
        PointSizeCurrent = (int)Math.Round(current.PointSize);
        PrevioustExpectedWhitespaceSize = WhitespaceSizeStatistics.GetExpectedWhitespaceSize(previous);
        CurrtentExpectedWhitespaceSize = WhitespaceSizeStatistics.GetExpectedWhitespaceSize(current);
        XGapThreshold = Math.Min(PrevioustExpectedWhitespaceSize, CurrtentExpectedWhitespaceSize);
        // For example, point sizes 11.6 and 10.4 round to 12 and 10, giving a YGapThreshold of 9.
        // With an XGapThreshold of 3, a move of XDelta -300 and YDelta -14 is TwoWayMove but not
        // Jumped, since 14 is not above 27. It is therefore MayLineBreak, and because it is
        // MovedLeft and MovedDown, it becomes IsNewLine if the previous step was
        // MayHorizontalFlow. A move of -300 and -40 counts as Jumped instead.
        YGapThreshold =Math.Min(PointSizePrevious,PointSizeCurrent)*0.9;
        // Deltas use StartBaseLine. In PDF coordinates y grows upward, so moving to a line below
        // gives a negative YDelta.
        XDelta = current.StartBaseLine.X - previous.StartBaseLine.X;
        YDelta = current.StartBaseLine.Y - previous.StartBaseLine.Y;
        AbsXDelta = Math.Abs(XDelta);
        AbsYDelta = Math.Abs(YDelta);
    }



    /// <summary>
    /// previous char
    /// </summary>
    public Letter Previous { get; }

    /// <summary>
    /// current char
    /// </summary>
    public Letter Current { get; }

    /// <summary>
    /// to check above detect infos
    /// </summary>
    public LetterMoveDetector? PrevDetector { get; }
    /// <summary>
    /// round of previous char's point size
    /// </summary>
    public int PointSizePrevious { get;  }
    
    /// <summary>
    /// round of current char's point size
    /// </summary>
    public int PointSizeCurrent { get; }
    
    /// <summary>
    /// previous char's expected whitespace size
    /// </summary>
    public double PrevioustExpectedWhitespaceSize { get;  }
    
    /// <summary>
    /// current char's expected whitespace size
    /// </summary>
    public double CurrtentExpectedWhitespaceSize { get;  }
    
    /// <summary>
    /// min of previous char and current char's expected whitespace size
    /// </summary>
    public double XGapThreshold { get;  }
    /// <summary>
    /// min of previous and current char's point size
    /// then *0.9
    /// </summary>
    public double YGapThreshold { get;}
    /// <summary>
    /// how many points does current char move horizon from previous;
    /// </summary>
    public double XDelta { get; }
    /// <summary>
    /// how many points does current char move vertical from previous;
    /// </summary>
    public double YDelta { get;  }
    /// <summary>
    /// abs of <see cref="XDelta"/>
    /// </summary>
    public double AbsXDelta { get; }
    /// <summary>
    /// abs of <see cref="YDelta"/>
    /// </summary>

    public double AbsYDelta { get;  }
    /// <summary>
    /// does current char 've moved horizontally from previous char ?
    /// </summary>
    public bool HorizontalChanged=>AbsXDelta>XGapThreshold;
    /// <summary>
    ///does current char 've moved vertically from previous char ?
    /// </summary>
    public bool VerticalChanged=>AbsYDelta>YGapThreshold;
    /// <summary>
    ///does current char 've moved up from previous char ?
    /// </summary>
    public bool MovedUp=>YDelta>YGapThreshold;
    /// <summary>
    ///does current char 've moved down from previous char ?
    /// </summary>
    public bool MovedDown=>YDelta<-YGapThreshold;
    /// <summary>
    ///does current char 've moved right from previous char ?
    /// </summary>
    public bool MovedRight=>XDelta>XGapThreshold;
    /// <summary>
    ///does current char 've moved left from previous char ?
    /// </summary>
    public bool MovedLeft=>XDelta<-XGapThreshold;
    /// <summary>
    ///the char has moved both horizontally and vertically
    /// </summary>
    public bool TwoWayMove=>AbsXDelta>XGapThreshold&&AbsYDelta>YGapThreshold;
    /// <summary>
    ///the char has gone beyond three times both thresholds of X and Y
    /// </summary>
    public bool Jumped=>AbsXDelta>XGapThreshold*3&&AbsYDelta>YGapThreshold*3;
    /// <summary>
    ///we guess this may be a line break mean the current char is going to a new line 
    /// </summary>
    public bool MayLineBreak=>!Jumped&&TwoWayMove;
    /// <summary>
    ///the char mey be going horizon to the right
    /// </summary>
    public bool MayHorizontalFlow=>!TwoWayMove&&MovedRight&&!VerticalChanged;
    /// <summary>
    ///the char mey be going vertical to the down
    /// </summary>
    public bool MayVerticalFlow=>!TwoWayMove&&MovedDown&&!HorizontalChanged;
    /// <summary>
    ///maybe a horizontal line breaker
    /// </summary>
    public bool MayHorizontalLineBreak=>MayLineBreak&&PrevDetector!=null&&  
                                        PrevDetector.MayHorizontalFlow&&MovedLeft&&MovedDown;
    /// <summary>
    ///maybe a vertical line breaker
    /// </summary>
    public bool MayVerticalLineBreak=>MayLineBreak&&PrevDetector!=null&&  
                                      PrevDetector.MayVerticalFlow&&MovedLeft&&MovedUp;
    /// <summary>
    ///maybe a line breaker
    /// </summary>
    public bool IsNewLine=>MayHorizontalLineBreak|| MayVerticalLineBreak;
    /// <summary>
    /// toString all infos to help debug
    /// </summary>
    public override string ToString()
    {
        // Lists every stored and computed value on one line for debugging.
        return $"{nameof(PointSizePrevious)}: {PointSizePrevious}, {nameof(PointSizeCurrent)}: {PointSizeCurrent}, {nameof(PrevioustExpectedWhitespaceSize)}: {PrevioustExpectedWhitespaceSize}, {nameof(CurrtentExpectedWhitespaceSize)}: {CurrtentExpectedWhitespaceSize}, {nameof(XGapThreshold)}: {XGapThreshold}, {nameof(YGapThreshold)}: {YGapThreshold}, {nameof(XDelta)}: {XDelta}, {nameof(YDelta)}: {YDelta}, {nameof(AbsXDelta)}: {AbsXDelta}, {nameof(AbsYDelta)}: {AbsYDelta}, {nameof(HorizontalChanged)}: {HorizontalChanged}, {nameof(VerticalChanged)}: {VerticalChanged}, {nameof(MovedUp)}: {MovedUp}, {nameof(MovedDown)}: {MovedDown}, {nameof(MovedRight)}: {MovedRight}, {nameof(MovedLeft)}: {MovedLeft}, {nameof(TwoWayMove)}: {TwoWayMove}, {nameof(Jumped)}: {Jumped}, {nameof(MayLineBreak)}: {MayLineBreak}, {nameof(MayHorizontalFlow)}: {MayHorizontalFlow}, {nameof(MayVerticalFlow)}: {MayVerticalFlow}, {nameof(MayHorizontalLineBreak)}: {MayHorizontalLineBreak}, {nameof(MayVerticalLineBreak)}: {MayVerticalLineBreak}, {nameof(IsNewLine)}: {IsNewLine}";
    }
}

/// <summary>
/// Ties an extracted word to the page number it came from; bookmark matching compares this number
/// with the destination's page.
/// </summary>
public sealed record PdfWord(int PageNum,Word Word);
