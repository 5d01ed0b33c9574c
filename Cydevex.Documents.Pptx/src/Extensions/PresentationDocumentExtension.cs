/*
 * Reads slide, note, shape-media and core-property data out of an open PresentationDocument. Most
 * lookups go through GetSlideIds, which walks the presentation's slide-id list in document order.
 * Each entry's relationship id is then resolved to a SlidePart with GetSlidePart. Entries with no
 * id, no relationship id or no resolvable SlidePart are skipped, or end in a null or empty result.
 * Media lookups chain GetSlidePartById, GetShapeMediaRefIds and GetReferredItems lazily and stop
 * at the first path found. ReadProperties loads the core-properties XML once and maps each
 * top-level element to Dublin Core or core-property metadata.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Extensions.Logging;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Presentation;
using Cydevex.Extensions.Functional;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Logging;
using Cydevex.Documents.Metadata.CoreProperties;
using Cydevex.Documents.Metadata.DC;
using Cydevex.Documents.Pptx.Types;

namespace Cydevex.Documents.Pptx.Extensions;

public static class PresentationDocumentExtension
{
  private static readonly ILogger Logger = LogManager.CreateLogger(nameof(PresentationDocumentExtension));

  public static int GetSlideCount(this PresentationDocument pptx)
  {
    // Only entries whose relationship id resolves to a SlidePart are counted, so the count can be
    // lower than the number of sldId entries.
    var count = pptx.GetSlideIds()
                   .Where(x => x.RelationshipId?.Value is not null)
                   .Select(x => pptx.GetSlidePart(x.RelationshipId!.Value))
                   .Where(x => x is not null)
                   .Count();
    
    // Because of the null-conditional call, the message is only formatted when OnTrace returns a
    // logger.
    Logger.OnTrace()
          ?.LogTrace($"pptx has {count} slides.");
    return count;
  }
  
  public static int GetSlideIndex(this PresentationDocument pptx, uint slideId)
  {
    // The index is the position in the raw sldId list, unresolvable entries included; for ids 257
    // then 256, slide 256 gives 1. An unknown id gives -1.
    var aList      = pptx.GetSlideIds().ToList();
    var firstOrDef = aList.FirstOrDefault(x => x.Id?.Value == slideId);
    if( firstOrDef is null) return -1;
    return aList.IndexOf(firstOrDef);
  }
  
  public static SlidePart? GetSlidePartById(this PresentationDocument pptx, uint slideId)
  {
    var refId = pptx
               .GetSlideIds()
               .FirstOrDefault(x => x.Id?.Value == slideId)
               ?.RelationshipId?.Value;

    return refId is not null ? pptx.GetSlidePart(refId) : null;
  }

  public static SlidePart? GetSlideByIndex(this PresentationDocument pptx, int index)
  {
    // ElementAtOrDefault yields null for a negative or too-large index, so such indexes return
    // null instead of throwing.
    var refId = pptx
               .GetSlideIds()
               .ElementAtOrDefault(index)
               ?.RelationshipId?.Value;

    return refId is not null ? pptx.GetSlidePart(refId) : null;
  }

  public static SlidePart? GetSlidePart(this PresentationDocument document, string slidePartRefId)
    => document.PresentationPart?.GetPartById(slidePartRefId) as SlidePart;

  public static SlideId? GetSlideId(this PresentationDocument document, uint id)
  {
    var slideIds = document.PresentationPart?.Presentation.SlideIdList?.Elements<SlideId>();
    return slideIds?.FirstOrDefault(x => x.Id?.Value == id);
  }
  /**
   * 全てのスライドIDを取得します。
   */
  public static IEnumerable<SlideId> GetSlideIds(this PresentationDocument document)
  {
    var slideIds = document.PresentationPart?.Presentation.SlideIdList?.Elements<SlideId>();
    return slideIds ?? Enumerable.Empty<SlideId>();
  }
  /**
   * 全てのスライドノートを取得します。
   */
  public static IReadOnlyList<SlideNote> GetSlideNotes(this PresentationDocument pptx)
  {
    // The result follows sldId order, and entries without an id, relationship id or SlidePart are
    // left out, so it can be shorter than the slide list.
    var aBag = new List<SlideNote>();
    foreach(var slideId in pptx.GetSlideIds())
    {
      var aMaybeId      = slideId.Id?.Value;
      var aMaybeRefId   = slideId.RelationshipId?.Value;
      if( aMaybeId is not {} id) continue;
      if( aMaybeRefId is not {} refId) continue;

      var slide = pptx.GetSlidePart(refId);
      if( slide is null) continue;
        
      var note = slide.GetSlideNoteText();
      Logger.OnTrace()?.LogTrace($"SlideId={slideId.Id}, Note={note}");
      aBag.Add(new SlideNote(id, note));
    }
    return aBag.AsReadOnly();
  }
  /**
   * スライドノートを取得します。
   * スライドIDから取得するため、取得を複数回行う場合は
   * スライドIDのリストを取得して各スライドから得る方が良いです。
   */
  public static SlideNote GetSlideNote(this PresentationDocument pptx, uint id)
  {
    var slideId = pptx.GetSlideId(id);
    var refId = slideId?.RelationshipId?.Value;
    // A missing slide and a slide whose note is empty both give an empty note, so callers cannot
    // tell them apart.
    if( refId is null ) return new SlideNote(id, "");
    var slide = pptx.GetSlidePart(refId);
    if( slide is null ) return new SlideNote(id, "");
    
    var note = slide.GetSlideNoteText();
    // The null-forgiving operator holds because refId is non-null only when slideId was found.
    Logger.OnTrace()?.LogTrace($"SlideId={slideId!.Id}, Note={note}");
    return (new SlideNote(id, note));
  }
  /**
   * ノートとスライドの持つ図形 (タイトル、本文など) の種別を取得します。
   */
  public static IEnumerable<SlideInfo> GetSlideInfo(this PresentationDocument pptx)
  {
    //
    // <p:sldIdLst>
    //   <p:sldId id="257" r:id="rId2"/>
    //   <p:sldId id="256" r:id="rId3"/>
    //     ----+---     ------+-----
    //         |              +- SlidePart のリレーションシップID
    //         +---------------- SlideId.Id (uint)
    // </p:sldIdLst>
    foreach(var slideId in pptx.GetSlideIds())
    {
      // The method is an iterator: nothing is read until enumeration, so the document must stay
      // open until the sequence is consumed.
      if( slideId.Id?.Value is null ) continue;
      if( slideId.RelationshipId?.Value is null ) continue;
      
      
      var slide = pptx.GetSlidePart(slideId.RelationshipId.Value);
      if( slide is null ) continue;
        
      var note = slide.GetSlideNoteText();
      Logger.OnTrace()?.LogTrace($"SlideId={slideId.Id}, Note={note}");
      var aNote   = new SlideNote(slideId.Id.Value, note);
      // Shapes are materialized per slide so each SlideInfo holds a fixed array.
      var aShapes = slide.ShapeTreeChildrenInfo().ToArray();
      
      yield return new SlideInfo(slideId.Id, aNote, aShapes);
    }
  }

  //
  // スライド内の図形に参照されている画像ファイルへのパスを返します
  //
  public static string? GetMediaFile(this PresentationDocument pptx, uint slideId, int shapeId, string directory)
  {
    var aSlide = pptx.GetSlidePartById(slideId);
    if( aSlide is null ) return null;
    
    // The chain is lazy, so FirstOrDefault stops at the first path found. The order is the
    // picture's refs (OpenXml media, embed, link), then the shape's refs, with a data-part match
    // tried before an external one for each ref.
    return GetShapeMediaRefIds(aSlide, shapeId)     // 画像を参照しているrefIdをすべて取る
                 .SelectMany(x => GetReferredItems(aSlide, x, directory)) // refIdに紐づくファイルパスをすべて取る
                 .FirstOrDefault();                // 一つ目を返す
  }

  private static IEnumerable<string> GetShapeMediaRefIds(SlidePart p, int shapeId)
  {
    // The first guard ends the sequence when no picture has this id, so the shape refs below are
    // only read when a picture with the same id exists.
    if( p.GetPictureById(shapeId) is not { } pic) yield break;
    
    if( pic.GetOpenXmlMediaRefId() is {} aId1 )             yield return aId1;
    if( pic.GetOfficeMediaEmbedRefId() is {} aId2 )         yield return aId2;
    if( pic.GetOfficeMediaLinkRefId() is {} aId3 )          yield return aId3;

    if( p.GetShapeById(shapeId) is not { } shape) yield break;

    if( shape.GetOpenXmlMediaRefId() is {} aId4 )           yield return aId4;
    if( shape.GetOfficeMediaEmbedRefId() is {} aId5 )       yield return aId5;
    if( shape.GetOfficeMediaLinkRefId() is {} aId6 )        yield return aId6;
  }

  private static IEnumerable<string> GetReferredItems(SlidePart p, string refId, string directory)
  {
    if( p is null ) yield break;
    if( refId is null )    yield break;
    else
    {
      // A single ref can yield two paths, a data-part one and an external one; callers taking the
      // first get the data-part path.
      if( p.GetDataPartReferenceRelationship(refId, (DirectoryPath)directory) is {} aDataRef )
        yield return aDataRef;
      
      if( p.GetExternalReferenceRelationship(refId, (DirectoryPath)directory) is {} aExternalRef )
        yield return aExternalRef;
    }
  }
  /// <summary>
  /// ファイルメタデータを得ます
  /// </summary>
  /// <param name="document"></param>
  /// <returns></returns>
  public static XDocument? ReadMetadataXml(this PresentationDocument document)
  {
    // The using disposes the part stream once XDocument.Load has read it; a presentation without a
    // core-properties part gives null.
    using var stream = document.CoreFilePropertiesPart?.GetStream();
    return stream is null ? null : XDocument.Load(stream);
  }

  public static IEnumerable<AnyOf<CoreProperty, DublinCore>> ReadProperties(this PresentationDocument document)
  {
    var xDoc = document.ReadMetadataXml();
    if( xDoc?.Root is null ) return Enumerable.Empty<AnyOf<CoreProperty, DublinCore>>();
    // The XML is fully loaded here, so enumerating the result no longer reads the package.
    return xDoc.Root
              .Elements()
              .Select(e => CreateMetadata(e))
              .Where(p => p is not null)!;
  }

  private static AnyOf<CoreProperty, DublinCore>? CreateMetadata(XElement element)
  {
    // Dublin Core is tried first, so an element both factories accept becomes DublinCore; elements
    // neither accepts are dropped.
    if( DublinCore.Create(element) is {} dc) return dc;
    if( CoreProperty.Create(element) is {} cp) return cp;
    return null;
  }
}
