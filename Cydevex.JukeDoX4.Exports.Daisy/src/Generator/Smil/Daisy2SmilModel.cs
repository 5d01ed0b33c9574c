/*
 * Gathers the text/audio pairs of one SMIL file and writes them out as a Daisy 2.02 SMIL document.
 * Callers first add pairs through Add, in playback order, then set NccTotalElapsedTime, then call
 * Generate once all pairs exist. Generate sums the audio lengths for this file's timing, emits one
 * par per pair inside a single root seq, and saves the XML under the save folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using CommunityToolkit.Diagnostics;
using Cydevex.Documents.SMIL;
using Cydevex.Documents.SMIL.Ver1;
using Cydevex.Extensions.IO;
using Cydevex.JukeDoX4.Exports.Daisy.Generator.Audio;
using Cydevex.JukeDoX4.Exports.Daisy.Generator.Text;

namespace Cydevex.JukeDoX4.Exports.Daisy.Generator.Smil;

public sealed class Daisy2SmilModel
{
    /// <summary>
    /// Kept in insertion order; Generate emits pars in this same order.
    /// </summary>
    private readonly List<Daisy2SmilElementModel> _list = [];

    public Daisy2SmilModel(Uri uri)
    {
        Uri = uri;
    }

    public Uri Uri { get; }

    public TimeSpan NccTotalElapsedTime { get; set; }

    /// <summary>
    /// Pairs without audio, or whose audio has no entry, count as zero.
    /// </summary>
    public TimeSpan NccTimeInThisSmil => _list.Aggregate(
        TimeSpan.Zero, 
        (t, e) => t + (e.Audio?.AudioWriterEntry?.Length ?? TimeSpan.Zero));

    public int ItemCount => _list.Count;

    public Daisy2SmilElementModel Add(AudioFilePointer audioBind, XhtmlFilePointer textBind)
    {
        // Ids are 1-based and follow the count, so the third pair added gets "smil3"; nothing is
        // removed, so ids stay unique within this file.
        var id = $"smil{_list.Count + 1}";
        var model = new Daisy2SmilElementModel(audioBind, textBind, Uri, id);
        _list.Add(model);
        return model;
    }

    public async Task Generate(DirectoryPath saveFolder, string title, string identifier, string generator, CancellationToken cancellationToken)
    {
        // The leading slash is trimmed because Path.Combine would treat a rooted second part as
        // absolute and drop saveFolder.
        var fullPath = Path.Combine((string)saveFolder, Uri.LocalPath.TrimStart('/'));

        // Same sum as NccTimeInThisSmil; it is used both for the metadata and for the root seq
        // duration.
        var runtime = _list.Aggregate(
            TimeSpan.Zero,
            (t, e) => t + (e.Audio?.AudioWriterEntry?.Length ?? TimeSpan.Zero));

        var doc = new SmilDocument(Uri)
        {
            Metadata =
            {
                DcTitle = title,
                DcIdentifier = identifier,
                NccGenerator = generator,
                DcFormat = "Daisy 2.02",
                NccTotalElapsedTime = FormatClock(NccTotalElapsedTime),
                NccTimeInThisSmil = FormatClock(runtime),
            },
        };
        var seq = new SmilSeq(Uri)
        {
            Id = "root-seq",
            Dur = SmilTimeCount.Format(runtime),
        };
        doc.Body.Add(seq);

        foreach (var daisy2SmilElementModel in _list)
        {
            var par = new SmilPar(Uri)
            {
                Id = daisy2SmilElementModel.Id,
                EndSync = "last"
            };

            // Src values are made relative to this SMIL file's Uri, and MakeRelativeUri needs that
            // Uri to be absolute.
            if (daisy2SmilElementModel.Xhtml.Element is not null)
            {
                var textModel = new SmilText(Uri)
                {
                    Id = daisy2SmilElementModel.Id + "-text",
                    Src = Uri.MakeRelativeUri(daisy2SmilElementModel.Xhtml.Element.Uri).ToString(),
                };
                par.Children.Add(textModel);
            }

            var audioWriterEntry = daisy2SmilElementModel.Audio?.AudioWriterEntry;
            if (audioWriterEntry is not null)
            {
                // An entry that exists but is not initialized throws InvalidDataException here,
                // before the output file is created.
                if (!audioWriterEntry.Initialized)
                {
                    ThrowHelper.ThrowInvalidDataException();
                }

                var audioModel = new SmilAudio(Uri)
                {
                    Id = daisy2SmilElementModel.Id + "-audio",
                    Src = Uri.MakeRelativeUri(daisy2SmilElementModel.Audio.Model.Uri).ToString(),
                    ClipBegin = SmilTimeCount.Format(audioWriterEntry.Begin),
                    ClipEnd = SmilTimeCount.Format(audioWriterEntry.End)
                };
                par.Children.Add(audioModel);
            }

            // A pair with neither text nor audio gets no par, but its id was already used, so ids
            // in the output can skip numbers.
            if (!par.Children.Any())
            {
                continue;
            }

            seq.Children.Add(par);
        }

        var elm = doc.ToXml(SmilCompatibility.Daisy2);
        // File.Create overwrites an existing file and needs its folder to exist already.
        await using var stream = File.Create(fullPath);
        await elm.SaveAsync(stream, SaveOptions.None, cancellationToken);
    }

    /// <summary>
    /// hh:mm:ss whose hours count whole days too, so 25:10:00 stays as it is.
    /// </summary>
    internal static string FormatClock(TimeSpan t)
    {
        // The cast to long cuts off fractions, so 90.7 seconds gives "00:01:30".
        return $"{(long)t.TotalHours:00}:{t.Minutes:00}:{t.Seconds:00}";
    }
}
