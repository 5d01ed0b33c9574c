/*
 * Adds looping background music to a slide, either for a picture that is already on the slide or
 * by embedding an audio file as a new, hidden picture shape. Both public entry points first
 * resolve the slide and make sure its timing tree has a root node and a main sequence. They then
 * append or update an audio time node that targets the shape, and prepend a call-command chain
 * that plays the media from the start to the main sequence. New time nodes are built with id 0 and
 * only become unique through the renumbering that runs last.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Presentation;
using Cydevex.Documents.Pptx.Extensions;
using Cydevex.Extensions;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Logging;
using ZLogger;
using Audio = DocumentFormat.OpenXml.Presentation.Audio;
using BlipFill = DocumentFormat.OpenXml.Presentation.BlipFill;
using Int32Value = DocumentFormat.OpenXml.Int32Value;
using Media = DocumentFormat.OpenXml.Office2010.PowerPoint.Media;
using NonVisualDrawingProperties = DocumentFormat.OpenXml.Presentation.NonVisualDrawingProperties;
using NonVisualPictureDrawingProperties = DocumentFormat.OpenXml.Presentation.NonVisualPictureDrawingProperties;
using NonVisualPictureProperties = DocumentFormat.OpenXml.Presentation.NonVisualPictureProperties;
using Path = System.IO.Path;
using Picture = DocumentFormat.OpenXml.Presentation.Picture;
using Shape = DocumentFormat.OpenXml.Presentation.Shape;
using ShapeProperties = DocumentFormat.OpenXml.Presentation.ShapeProperties;

namespace Cydevex.Documents.Pptx.Editing;

public static partial class PresentationDocumentEditingExtensions
{
    /// <summary>
    /// The slide id must resolve to a slide and the shape id to a picture on it; otherwise an
    /// ArgumentException whose message is the parameter name is thrown. The audio node is found by
    /// its target shape and reused, but each call prepends another command chain to the main
    /// sequence.
    /// </summary>
    public static void AddBgmEffect(this PresentationDocument presentationDocument, uint slideId, int shapeId, int appVolume)
    {
        var slidePart = presentationDocument.GetSlidePartById(slideId);
        if (slidePart == null) throw new ArgumentException(nameof(slideId));

        var picture = slidePart.GetPictureById(shapeId);
        if (picture == null) throw new ArgumentException(nameof(shapeId));

        // The audio step runs first and, through GetRootNode, creates the timing tree and main
        // sequence; AddBgmCommand then finds the same main sequence again.
        AddOrMakeBgmAudioEffect(slidePart, picture, appVolume);
        AddBgmCommand(slidePart, picture);
        // Must come after both insertions, because the audio and command nodes still carry id 0
        // until this pass numbers them.
        ResetAnimationId(slidePart);
    }

    /// <summary>
    /// The file is copied into a new media part of the package before the slide is looked up. The
    /// slide then gets two relationships to that one part: the picture's audio-from-file element
    /// links through the audio relationship, and the p14 media extension embeds through the media
    /// relationship.
    /// </summary>
    public static void EmbedBgm(this PresentationDocument presentationDocument, uint slideId, string file, int appVolume)
    {
        var mediaDataPart = EmbedBgmMedia(presentationDocument, file);

        var slidePart = presentationDocument.GetSlidePartById(slideId);
        if (slidePart == null) throw new ArgumentException(nameof(slideId));

        AudioReferenceRelationship audioReferenceRelationship = slidePart.AddAudioReferenceRelationship(mediaDataPart);
        MediaReferenceRelationship mediaReferenceRelationship = slidePart.AddMediaReferenceRelationship(mediaDataPart);

        var shape = AddBgmAudioShape(slidePart, audioReferenceRelationship, mediaReferenceRelationship);
        AddOrMakeBgmAudioEffect(slidePart, shape, appVolume);
        AddBgmCommand(slidePart, shape);
        ResetAnimationId(slidePart);
    }

    private static MediaDataPart EmbedBgmMedia(PresentationDocument presentationDocument, string file)
    {
        // The mime type and extension come only from the file name; the file contents are not
        // inspected.
        var (mime, extension) = GetBgmMediaPartInfo(file);
        var mediaDataPart = presentationDocument.CreateMediaDataPart(mime, extension);
        // The stream is disposed when the method returns, after FeedData has read it into the
        // part.
        using var stream = File.OpenRead(file);
        mediaDataPart.FeedData(stream);

        return mediaDataPart;
    }

    private static (string mime, string extension) GetBgmMediaPartInfo(string bgmFile)
    {
        // The checks ignore case, so "Song.MP3" has the extension ".MP3" and maps to
        // ("audio/mpeg", "mp3").
        var defaultExtension = Path.GetExtension(bgmFile);

        if (defaultExtension.EndsWith(".wav", StringComparison.InvariantCultureIgnoreCase))
            return ("audio/wav", "wav");
        else if (defaultExtension.EndsWith(".mp3", StringComparison.InvariantCultureIgnoreCase))
            return ("audio/mpeg", "mp3");
        else if (defaultExtension.EndsWith(".wma", StringComparison.InvariantCultureIgnoreCase))
            return ("audio/x-ms-wma", "wma");
        else if (defaultExtension.EndsWith(".aac", StringComparison.InvariantCultureIgnoreCase))
            return ("audio/aac", "aac");
        else if (defaultExtension.EndsWith(".ogg", StringComparison.InvariantCultureIgnoreCase))
            return ("audio/ogg", "ogg");

        // Any other extension is used as it is: "track.flac" gives ("audio/flac", "flac").
        var extensionWithoutDot = defaultExtension.TrimStart('.');
        return ($"audio/{extensionWithoutDot}", $"{extensionWithoutDot}");
    }

    private static string GetMediaRelationshipId(SlidePart slidePart)
    {
        var relIds = slidePart.DataPartReferenceRelationships.Select(x => x.Id).ToArray();
        // Returns the first "rIdN" name, counting N from 1, that no data-part reference
        // relationship of the slide uses; with rId1 and rId2 taken it returns "rId3".
        foreach (var i in Enumerable.Range(1, int.MaxValue))
        {
            var str = $"rId{i}";
            if (!relIds.Contains(str))
                return str;
        }

        throw new ApplicationException();
    }

    private static Picture AddBgmAudioShape(SlidePart slidePart, AudioReferenceRelationship audioReferenceRelationship, MediaReferenceRelationship mediaReferenceRelationship)
    {
        // The picture can only be placed in an existing shape tree, so a slide without common
        // slide data or a shape tree is rejected.
        if (slidePart.Slide.CommonSlideData?.ShapeTree == null) throw new ArgumentException(nameof(slidePart));

        var shape = CreateBgmPicture(
            GetBgmShapeId(slidePart.Slide.CommonSlideData.ShapeTree),
            audioReferenceRelationship.Id,
            mediaReferenceRelationship.Id
        );

        // The picture becomes the last child of the shape tree, which places it on top of the
        // other shapes in drawing order.
        slidePart.Slide.CommonSlideData.ShapeTree.AppendChild(shape);

        return shape;
    }

    /// <summary>
    /// Picks the lowest positive id not used by any non-visual drawing properties in the tree,
    /// nested ones included. With ids {1, 2, 4} present it returns 3.
    /// </summary>
    private static uint GetBgmShapeId(ShapeTree shapeTree)
    {
        var ids = shapeTree.Descendants<NonVisualDrawingProperties>()
            .Select(x => x.Id?.Value).ToHashSet();

        foreach (var i in Enumerable.Range(1, int.MaxValue))
        {
            uint id = (uint)i;
            if (!ids.Contains(id))
                return id;
        }

        throw new ApplicationException();
    }

    /// <summary>
    /// Builds a picture that carries the audio rather than showing an image. It has the media click
    /// action, an audio-from-file link through the audio relationship and a p14 media element
    /// embedding the media relationship. A zero-size transform offset above and left of the slide
    /// origin keeps it out of view.
    /// </summary>
    private static Picture CreateBgmPicture(uint id, string audioRelId, string mediaRelId)
    {
        var media = new Media { Embed = mediaRelId };
        // Declares the p14 prefix on the media element itself, so the extension serializes with
        // that prefix wherever the picture is placed.
        media.AddNamespaceDeclaration("p14", "http://schemas.microsoft.com/office/powerpoint/2010/main");

        var pic = new Picture
        {
            NonVisualPictureProperties = new NonVisualPictureProperties
            {
                NonVisualDrawingProperties = new NonVisualDrawingProperties()
                {
                    Id = id,
                    Name = "bgm",
                    HyperlinkOnClick = new HyperlinkOnClick { Id = "", Action = "ppaction://media" }
                },
                NonVisualPictureDrawingProperties = new NonVisualPictureDrawingProperties
                {
                    PictureLocks = new PictureLocks { NoChangeAspect = true }
                },
                ApplicationNonVisualDrawingProperties = new ApplicationNonVisualDrawingProperties(
                    new AudioFromFile { Link = audioRelId },
                    new ApplicationNonVisualDrawingPropertiesExtensionList(
                        new ApplicationNonVisualDrawingPropertiesExtension(media)
                        {
                            Uri = "{DAA4B4D4-6D71-4841-9C94-3DE7FCFB9230}"
                        })
                )
            },
            BlipFill = new BlipFill
            {
                Blip = new Blip { Embed = "dummy" }
            },
            ShapeProperties = new ShapeProperties
            {
                Transform2D = new Transform2D
                {
                    Offset = new Offset { X = -3600000, Y = -3600000 },
                    Extents = new Extents { Cx = 0, Cy = 0 }
                }
            }
        };

        return pic;
    }

    /// <summary>
    /// Returns null without changing the slide when no root time node or root child list can be
    /// found. Otherwise it reuses the audio node that already targets this shape, or appends a new
    /// one after the main sequence.
    /// </summary>
    private static Audio? AddOrMakeBgmAudioEffect(SlidePart slidePart, Picture picture, int appVolume)
    {
        // ShapeTarget stores its shape id as a string, so the numeric drawing id is turned into
        // text here for both the lookup and the new target.
        var shapeId = picture.NonVisualPictureProperties?.NonVisualDrawingProperties?.Id?.ToString();
        if (shapeId == null) throw new ArgumentException(nameof(picture));

        var rootNode = GetRootNode(slidePart);
        if (rootNode == null) return null;

        var rootNodeChildTimeNodeList = rootNode.ChildTimeNodeList;
        if (rootNodeChildTimeNodeList == null) return null;

        // Only direct Audio children of the root's child list are checked. The match is an exact
        // string comparison of the target shape id, so a picture with id 5 matches the target "5".
        var audio = rootNodeChildTimeNodeList.Elements<Audio>().FirstOrDefault(x => x.CommonMediaNode?.TargetElement?.ShapeTarget?.ShapeId?.Value?.Equals(shapeId) ?? false);
        if (audio == null)
        {
            audio = new();
            rootNodeChildTimeNodeList.AppendChild(audio);
        }

        // The app volume is scaled by 1000 into the OOXML percentage unit, where 100000 means
        // 100%: an appVolume of 80 becomes 80000, which is 80%.
        UpdateBgmAudio(audio, shapeId, appVolume * 1000);
        return audio;
    }

    internal static void UpdateBgmAudio(Audio audio, string shapeId, int pptxVolume)
    {
        // The XML before and after the update is captured only for the trace message written at
        // the end.
        var debugBefore = audio.OuterXml;

        // An existing media node and time node are kept; only the attributes and child lists set
        // below are overwritten, and the others stay as they were.
        audio.CommonMediaNode ??= new();
        audio.CommonMediaNode.Volume = pptxVolume;
        // The slide count tells the player how many slides the audio keeps playing across after
        // this one.
        audio.CommonMediaNode.SlideCount = 999u;
        audio.CommonMediaNode.ShowWhenStopped = false;
        audio.CommonMediaNode.CommonTimeNode ??= new();
        audio.CommonMediaNode.CommonTimeNode.RepeatCount = "indefinite";
        audio.CommonMediaNode.CommonTimeNode.Fill = TimeNodeFillValues.Hold;
        audio.CommonMediaNode.CommonTimeNode.Display = false;
        // Replaces any existing start conditions. With an indefinite delay the audio does not
        // start on its own; it waits for a trigger such as the playFrom command added by
        // AddBgmCommand.
        audio.CommonMediaNode.CommonTimeNode.StartConditionList = new StartConditionList(
            new Condition { Delay = "indefinite" });
        // Ends only on a stop-audio event, as PowerPoint writes for audio played across slides;
        // an end on the next slide would cut the music off when the slide advances.
        audio.CommonMediaNode.CommonTimeNode.EndConditionList = new EndConditionList(
            new Condition { Event = TriggerEventValues.OnStopAudio, Delay = "0", TargetElement = new()
            {
                SlideTarget = new()
            }});

        // The target is always rewritten, so a reused node that pointed elsewhere now targets this
        // shape.
        audio.CommonMediaNode.TargetElement = new TargetElement
        {
            ShapeTarget = new ShapeTarget { ShapeId = shapeId }
        };

        var debugAfter = audio.OuterXml;

        StaticLogger.OnTrace()?.ZLogTrace($"""
            {debugBefore}
            =>
            {debugAfter}
            """);
    }

    /// <summary>
    /// Calls EnsureRootTimeNodeList first so that a slide without timing gets a root node. The
    /// result can still be null when an existing parallel node's common time node has another node
    /// type.
    /// </summary>
    private static CommonTimeNode? GetRootNode(SlidePart slidePart)
    {
        EnsureRootTimeNodeList(slidePart);

        return slidePart.Slide.Descendants<CommonTimeNode>()
            .FirstOrDefault(x => TimeNodeValues.TmingRoot == x.NodeType?.Value);
    }

    /// <summary>
    /// Builds three nested parallel nodes around a call command that plays the shape's media from 0
    /// seconds. The outer node starts with the main sequence, the middle and inner nodes start
    /// after zero delay, and the inner node is marked as a media-call after-effect.
    /// </summary>
    private static void AddBgmCommand(SlidePart slidePart, Picture picture)
    {
        var shapeId = picture.NonVisualPictureProperties?.NonVisualDrawingProperties?.Id?.ToString();
        if (shapeId == null) throw new ArgumentException(nameof(picture));

        var rootNodeChildTimeNodeList = EnsureRootTimeNodeList(slidePart);
        var page01 =
            new ParallelTimeNode(
                new CommonTimeNode(
                    new StartConditionList(
                        new Condition
                        {
                            Delay = "indefinite"
                        },
                        new Condition(
                            new TimeNode { Val = 2U })
                        {
                            // Second start condition fires when time node 2 begins; 2 is the id
                            // given to a newly created main sequence.
                            Event = TriggerEventValues.OnBegin,
                            Delay = "0"
                        }
                    ),
                    new ChildTimeNodeList()
                )
                {
                    // Id 0 is a placeholder; ResetAnimationId later gives every common time node a
                    // sequential id.
                    Id = 0U,
                    Fill = TimeNodeFillValues.Hold
                });
        var page02 =
            new ParallelTimeNode(
                new CommonTimeNode(
                    new StartConditionList(
                        new Condition
                        {
                            Delay = "0"
                        }
                    ),
                    new ChildTimeNodeList()
                )
                {
                    Id = 0U,
                    Fill = TimeNodeFillValues.Hold
                }
            );
        var page03 =
            new ParallelTimeNode(
                new CommonTimeNode(
                    new StartConditionList(
                        new Condition
                        {
                            Delay = "0"
                        }
                    ),
                    new ChildTimeNodeList()
                    )
                {
                    // The preset id, class and subtype mark this inner node as a media call, and
                    // the after-effect node type ties it to the steps around it.
                    Id = 0U,
                    PresetId = 1,
                    PresetClass = TimeNodePresetClassValues.MediaCall,
                    PresetSubtype = 0,
                    Fill = TimeNodeFillValues.Hold,
                    NodeType = TimeNodeValues.AfterEffect
                });

        // Command
        var command = new Command
        {
            Type = CommandValues.Call,
            CommandName = "playFrom(0.0)",
            CommonBehavior = new CommonBehavior
            {
                CommonTimeNode = new CommonTimeNode
                {
                    Id = 0U,
                    Duration = "1",
                    Fill = TimeNodeFillValues.Hold,
                },
                TargetElement = new TargetElement
                {
                    ShapeTarget = new ShapeTarget
                    {
                        ShapeId = shapeId
                    }
                }
            }
        };
        // The command is the only child of the innermost node, so the chain's only action is the
        // playFrom call on the target shape.
        page03.CommonTimeNode.ChildTimeNodeList.AppendChild(command);

        page02.CommonTimeNode.ChildTimeNodeList.AppendChild(page03);
        page01.CommonTimeNode.ChildTimeNodeList.AppendChild(page02);
        // Prepending puts this chain ahead of any effects already in the main sequence, so the
        // music starts before them.
        rootNodeChildTimeNodeList.PrependChild(page01);
    }

    /// <summary>
    /// Returns the child list of the main sequence, creating whatever is missing. It handles three
    /// cases in order: a root time node anywhere in the slide, a Timing element without a usable
    /// root, and no Timing at all. Repeated calls find and return the same list.
    /// </summary>
    private static ChildTimeNodeList EnsureRootTimeNodeList(SlidePart slidePart)
    {
        Timing? timing;
        var rootNode = slidePart.Slide.Descendants<CommonTimeNode>()
            .FirstOrDefault(x => TimeNodeValues.TmingRoot == x.NodeType?.Value);

        ChildTimeNodeList EnsureRootNodeContents()
        {
            // rootNode is known to be non-null here, because this local function is only called
            // from the branch that found it.
            rootNode!.ChildTimeNodeList ??= new ChildTimeNodeList();

            var mainSequence = EnsureMainSequence(rootNode.ChildTimeNodeList);

            mainSequence.CommonTimeNode ??= new();
            mainSequence.CommonTimeNode.ChildTimeNodeList ??= new ChildTimeNodeList();

            return mainSequence.CommonTimeNode.ChildTimeNodeList;
        }

        ChildTimeNodeList EnsureTimingContents()
        {
            // The null-forgiving operator relies on timing being assigned before each call of this
            // local function.
            timing!.TimeNodeList ??= new TimeNodeList();

            var parallelTimeNode = timing.TimeNodeList.ParallelTimeNode ??= new();
            // A root created here gets id 1, an indefinite duration and no restart; an existing
            // common time node is kept as it is.
            parallelTimeNode.CommonTimeNode ??= new CommonTimeNode
            {
                Id = 1U,
                Duration = "indefinite",
                Restart = TimeNodeRestartValues.Never,
                NodeType = TimeNodeValues.TmingRoot,
            };

            parallelTimeNode.CommonTimeNode.ChildTimeNodeList ??= new ChildTimeNodeList();

            var mainSequence =  EnsureMainSequence(parallelTimeNode.CommonTimeNode.ChildTimeNodeList);

            mainSequence.CommonTimeNode ??= new();
            mainSequence.CommonTimeNode.ChildTimeNodeList ??= new ChildTimeNodeList();

            return mainSequence.CommonTimeNode.ChildTimeNodeList;
        }

        if (rootNode != null)
        {
            return EnsureRootNodeContents();
        }

        // Only reached when no root node exists, so a Timing element found here lacks a root.
        timing = slidePart.Slide.Descendants<Timing>().FirstOrDefault();

        if (timing != null)
        {
            return EnsureTimingContents();
        }

        var slide = slidePart.Slide;
        // The Slide.Timing setter places the new element in its schema position among the slide's
        // children.
        timing = slide.Timing ??= new Timing();

        return EnsureTimingContents();
    }

    /// <summary>
    /// Returns the first sequence node in the list whose node type is main sequence, or creates
    /// one. Only direct children are searched.
    /// </summary>
    private static SequenceTimeNode EnsureMainSequence(ChildTimeNodeList childTimeNodeList)
    {
        bool IsMainSequence(SequenceTimeNode x) => x.CommonTimeNode?.NodeType != null && TimeNodeValues.MainSequence == x.CommonTimeNode.NodeType;

        var mainSequence = childTimeNodeList.Elements<SequenceTimeNode>().FirstOrDefault(IsMainSequence);
        if (mainSequence != null)
        {
            return mainSequence;
        }

        // A new main sequence runs concurrently, seeks on next action, has an indefinite duration
        // and takes id 2, the id the OnBegin condition in AddBgmCommand points at.
        mainSequence = new SequenceTimeNode
        {
            Concurrent = true,
            NextAction = NextActionValues.Seek,
            CommonTimeNode = new CommonTimeNode
            {
                Id = 2U,
                Duration = "indefinite",
                NodeType = TimeNodeValues.MainSequence,
            }
        };
        // Prepended so the main sequence comes before the audio node and any other children of the
        // root list.
        childTimeNodeList.PrependChild(mainSequence);

        return mainSequence;
    }

    /// <summary>
    /// Renumbers every common time node under the slide's Timing in document order, starting at 1.
    /// On a slide that had no timing, the root gets 1, the main sequence 2, the three nested
    /// command nodes 3 to 5, the command's own node 6 and the audio node 7.
    /// </summary>
    public static void ResetAnimationId(SlidePart slidePart)
    {
        if (slidePart.Slide.Timing == null)
            return;

        uint index = 1;
        foreach (var node in slidePart.Slide.Timing.Descendants<CommonTimeNode>())
        {
            node.Id = index;
            ++index;
        }
    }
}
