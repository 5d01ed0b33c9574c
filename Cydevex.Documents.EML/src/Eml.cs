/*
 * Wraps a MIME message parsed from a file path and exposes its headers both as a text chapter and
 * as name/value metadata, and its plain-text body as a second chapter. The wrapper owns the
 * message and disposes it in Dispose.
 */
using System.Text;
using MimeKit;
using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Documents.DataModel.Metadata;

namespace Cydevex.Documents.EML;

public sealed class Eml : IDisposable
{
    public Eml(MimeMessage message, string file)
    {
        Message = message;
        File = file;
    }

    public MimeMessage Message { get; }
    public string File { get; }

    public void Dispose()
    {
        Message.Dispose();
    }

    public static async ValueTask<Eml> LoadAsync(string file, CancellationToken cancellationToken)
    {
        var message = await MimeMessage.LoadAsync(file, cancellationToken);
        return new Eml(message, file);
    }

    /// <summary>
    /// Gets the chapter source of header.
    /// </summary>
    /// <returns>Header text</returns>
    public TextChapterSource Header()
    {
        var builder = new StringBuilder();
        foreach (var header in Message.Headers)
        {
            // Each header becomes two lines: the field name, then its value indented by a tab,
            // e.g. "Subject" followed by "\tHello".
            builder.AppendLine(header.Field);
            builder.Append('\t');
            builder.AppendLine(header.Value);
        }

        return new TextChapterSource(builder.ToString(), null, "ヘッダー");
    }

    /// <summary>
    /// Gets the metadata collection.
    /// </summary>
    /// <returns>Metadata collection</returns>
    public IEnumerable<SimpleMetadata> Metadata()
    {
        // Lazily yields one entry per header in message order, so a repeated field such as
        // Received produces repeated names.
        foreach (var header in Message.Headers)
        {
            yield return new SimpleMetadata(header.Field, header.Value);
        }
    }

    /// <summary>
    /// Gets the body of the message.
    /// </summary>
    /// <returns>Body text</returns>
    public TextChapterSource Body() => new(Message.TextBody, null, "本文");
}
