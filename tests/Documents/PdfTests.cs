/*
 * Checks the PDF reader against two generated files. One is an unencrypted two-page document built
 * with PdfPig's writer, with one bookmark per page. The other is a one-page file written byte by
 * byte here and encrypted with 40-bit RC4, because the writer cannot encrypt. Rc4EncryptedPdf
 * derives the owner entry, the file key, the user entry and the encrypted content stream, then
 * writes six numbered objects and an xref table from the offsets it recorded.
 */
using System.Security.Cryptography;
using System.Text;
using Cydevex.Documents.PDF;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Outline;
using UglyToad.PdfPig.Outline.Destinations;
using UglyToad.PdfPig.Writer;

namespace JukeDoX4.Tests.Documents;

public sealed class PdfTests : IDisposable
{
    private readonly TempDirectory _dir = new();

    public void Dispose() => _dir.Dispose();

    [Fact]
    public void A_pdf_gives_its_words_pages_and_bookmarks()
    {
        var path = Path.Combine(_dir.Path, "book.pdf");
        using (var builder = new PdfDocumentBuilder())
        {
            var font = builder.AddStandard14Font(Standard14Font.Helvetica);
            builder.AddPage(PageSize.A4).AddText("Hello world", 12, new PdfPoint(50, 700), font);
            builder.AddPage(PageSize.A4).AddText("Second page", 12, new PdfPoint(50, 700), font);
            // Each bookmark targets one page through a different destination type; the reader has
            // to pair each with that page's text.
            builder.Bookmarks = new Bookmarks([
                new DocumentBookmarkNode("Chapter 1", 0, new ExplicitDestination(1, ExplicitDestinationType.FitPage, ExplicitDestinationCoordinates.Empty), []),
                new DocumentBookmarkNode("Chapter 2", 0, new ExplicitDestination(2, ExplicitDestinationType.XyzCoordinates, new ExplicitDestinationCoordinates(0, 800)), []),
            ]);
            File.WriteAllBytes(path, builder.Build());
        }

        Assert.False(PdfReader.IsEncrypted(path));
        var data = PdfReader.Read(path);

        // Entries whose text is only whitespace are filtered out before comparing.
        Assert.Equal([("Hello", 1), ("world", 1), ("Second", 2), ("page", 2)], data.Words.Where(x => x.Word.Text.Trim().Length > 0).Select(x => (x.Word.Text, x.PageNum)));
        Assert.Equal([("Hello world", 1), ("Second page", 2)], data.Pages.Select(x => (x.Text, x.PageNumber)));
        Assert.Equal([("Chapter 1", "Hello world"), ("Chapter 2", "Second page")], data.BookMarks.Select(x => (x.Title, x.Text)));
    }

    [Fact]
    public void A_password_protected_pdf_opens_with_the_right_password_only()
    {
        var path = Path.Combine(_dir.Path, "secret.pdf");
        File.WriteAllBytes(path, Rc4EncryptedPdf("user", "owner", "Secret text"));

        Assert.True(PdfReader.IsEncrypted(path));
        Assert.False(PdfReader.IsPasswordValid(path, "wrong"));
        Assert.True(PdfReader.IsPasswordValid(path, "user"));
        Assert.Equal("Secret text", Assert.Single(PdfReader.Read(path, "user").Pages).Text);
    }

    /// <summary>
    /// One page of Helvetica text, encrypted with the 40-bit RC4 standard security handler
    /// (revision 2) of the PDF reference, which PdfPig cannot write itself.
    /// </summary>
    private static byte[] Rc4EncryptedPdf(string userPassword, string ownerPassword, string text)
    {
        // This fixed 32-byte table is appended to each password; Pad keeps the first 32 bytes, so
        // a longer password is cut short and an empty one yields the table itself.
        byte[] padding = [0x28, 0xBF, 0x4E, 0x5E, 0x4E, 0x75, 0x8A, 0x41, 0x64, 0x00, 0x4E, 0x56, 0xFF, 0xFA, 0x01, 0x08,
                          0x2E, 0x2E, 0x00, 0xB6, 0xD0, 0x68, 0x3E, 0x80, 0x2F, 0x0C, 0xA9, 0xFE, 0x64, 0x53, 0x69, 0x7A];
        byte[] Pad(string password) => [.. Encoding.ASCII.GetBytes(password).Concat(padding).Take(32)];
        const int permissions = -44;
        // The document id is hashed from fixed text and goes into both the key and the trailer's
        // /ID, so the two must match for a reader to derive the same key.
        var id = MD5.HashData("jukedox4"u8);
        // Owner entry: RC4, keyed with the first 5 bytes of MD5 over the padded owner password,
        // applied to the padded user password.
        var owner = Rc4(MD5.HashData(Pad(ownerPassword))[..5], Pad(userPassword));
        // File key: the first 5 bytes of MD5 over the padded user password, the owner entry, the
        // permissions as 4 bytes in the machine's byte order, and the id.
        var key = MD5.HashData([.. Pad(userPassword), .. owner, .. BitConverter.GetBytes(permissions), .. id])[..5];
        var user = Rc4(key, padding);
        // Per-object key for the content stream: the file key plus object number 4 in 3 bytes and
        // generation 0 in 2 bytes, hashed with MD5 and cut to 5 + 5 = 10 bytes.
        var content = Rc4(MD5.HashData([.. key, 4, 0, 0, 0, 0])[..10], Encoding.ASCII.GetBytes($"BT /F1 12 Tf 50 700 Td ({text}) Tj ET"));

        var pdf = new MemoryStream();
        var offsets = new List<long>();
        void Write(string s) => pdf.Write(Encoding.ASCII.GetBytes(s));
        // Object numbers come from the offset count after each add, so the call order below fixes
        // them at 1 to 6, and references such as "5 0 R" and "/Encrypt 6 0 R" rely on that.
        void Object(string body, byte[]? stream = null)
        {
            offsets.Add(pdf.Position);
            Write($"{offsets.Count} 0 obj\n{body}\n");
            if (stream is not null)
            {
                Write("stream\n");
                pdf.Write(stream);
                Write("\nendstream\n");
            }
            Write("endobj\n");
        }

        Write("%PDF-1.4\n");
        Object("<< /Type /Catalog /Pages 2 0 R >>");
        Object("<< /Type /Pages /Kids [3 0 R] /Count 1 >>");
        Object("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Resources << /Font << /F1 5 0 R >> >> /Contents 4 0 R >>");
        Object($"<< /Length {content.Length} >>", content);
        Object("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>");
        Object($"<< /Filter /Standard /V 1 /R 2 /O <{Convert.ToHexString(owner)}> /U <{Convert.ToHexString(user)}> /P {permissions} >>");
        var xref = pdf.Position;
        // The xref starts with the free entry 0, then one fixed-width line per object holding its
        // 10-digit offset.
        Write($"xref\n0 {offsets.Count + 1}\n0000000000 65535 f \n");
        foreach (var offset in offsets)
            Write($"{offset:D10} 00000 n \n");
        // /Size counts the free entry too, hence Count + 1; startxref gives the byte offset
        // recorded just before the xref was written.
        Write($"trailer\n<< /Size {offsets.Count + 1} /Root 1 0 R /Encrypt 6 0 R /ID [<{Convert.ToHexString(id)}> <{Convert.ToHexString(id)}>] >>\nstartxref\n{xref}\n%%EOF\n");
        return pdf.ToArray();
    }

    /// <summary>
    /// Plain RC4: the loop below mixes the key into a 256-byte state, cycling the key with i %
    /// key.Length, and the second loop XORs each data byte with the next keystream byte. The same
    /// call therefore both encrypts and decrypts.
    /// </summary>
    private static byte[] Rc4(byte[] key, byte[] data)
    {
        var s = Enumerable.Range(0, 256).Select(x => (byte)x).ToArray();
        for (int i = 0, j = 0; i < 256; i++)
        {
            j = (j + s[i] + key[i % key.Length]) & 0xFF;
            (s[i], s[j]) = (s[j], s[i]);
        }

        var result = new byte[data.Length];
        for (int n = 0, i = 0, j = 0; n < data.Length; n++)
        {
            i = (i + 1) & 0xFF;
            j = (j + s[i]) & 0xFF;
            (s[i], s[j]) = (s[j], s[i]);
            result[n] = (byte)(data[n] ^ s[(s[i] + s[j]) & 0xFF]);
        }
        return result;
    }
}
