/*
 * Encrypts the test Docx into compound files with the test-only OfficeEncryptor, in agile and in
 * standard form, and checks password verification, that the encrypted stream rejects a wrong
 * password, and that OpenRead with the right one yields a package WordprocessingDocument can
 * parse. The last test writes an extensible EncryptionInfo stream by hand with BinaryWriter and
 * checks that the loader finds the XML provider data and the verifier that follows it.
 */
using System.Security.Cryptography;
using System.Text;
using DocumentFormat.OpenXml.Packaging;
using Cydevex.Documents.Docx;
using Cydevex.Documents.OpenXml.Encryption;
using Cydevex.Documents.OpenXml.Encryption.Extensible;

namespace JukeDoX4.Tests.OpenXml;

public class EncryptedDocxTests
{
    [Fact]
    public void OpensAgileEncryptedDocxWithRightPasswordAndRefusesWrongOne()
    {
        var directory = Directory.CreateTempSubdirectory();
        try
        {
            var file = Path.Combine(directory.FullName, "secret.docx");
            OfficeEncryptor.EncryptAgile(OpenXmlTestFiles.CreateDocx(), "ひみつ", file);

            // IsEncrypted needs only the file path, before any password is given.
            Assert.True(DocxApi.IsEncrypted(file));
            Assert.False(DocxApi.VerifyPassword(file, "wrong"));
            Assert.True(DocxApi.VerifyPassword(file, "ひみつ"));
            // A wrong password fails in the stream's constructor with CryptographicException, not
            // on the first read.
            Assert.Throws<CryptographicException>(() => new ReadOnlyEncryptedOpenXmlStream(file, "wrong"));

            // OpenRead returns the decrypted package, so the outline must match the unencrypted
            // test document.
            using var stream = DocxApi.OpenRead(file, "ひみつ");
            using var document = WordprocessingDocument.Open(stream, false);
            var chapters = DocxApi.ConvertToModel(document).EnumerateChapters().Where(x => x.Level is not null);
            Assert.Equal(["第一章", "第二章"], chapters.Select(x => x.Title));
        }
        finally
        {
            directory.Delete(true);
        }
    }

    [Fact]
    public void OpensStandardEncryptedDocx()
    {
        var directory = Directory.CreateTempSubdirectory();
        try
        {
            var file = Path.Combine(directory.FullName, "secret.docx");
            OfficeEncryptor.EncryptStandard(OpenXmlTestFiles.CreateDocx(), "ひみつ", file);

            Assert.False(DocxApi.VerifyPassword(file, "wrong"));
            Assert.True(DocxApi.VerifyPassword(file, "ひみつ"));
            Assert.Throws<CryptographicException>(() => new ReadOnlyEncryptedOpenXmlStream(file, "wrong"));

            using var stream = DocxApi.OpenRead(file, "ひみつ");
            using var document = WordprocessingDocument.Open(stream, false);
            // The ruby check proves the decrypted content is complete for the standard format as
            // well.
            Assert.Equal(("漢字", "かんじ"), DocxApi.GetRubies(document).Select(x => (x.RubyBase, x.RubyContent)).Single());
        }
        finally
        {
            directory.Delete(true);
        }
    }

    [Fact]
    public void ReadsExtensibleEncryptionInfoWithTheVerifierAfterTheXml()
    {
        var info = new MemoryStream();
        var writer = new BinaryWriter(info);
        // Version 4.3, flag fExternal, then the header with the provider's id as its CSP name.
        var cspName = Encoding.Unicode.GetBytes("{11111111-2222-3333-4444-555555555555}\0");
        // Versions 4 and 3, then the flags int 0x10.
        writer.Write((short)4); writer.Write((short)3); writer.Write(0x10);
        // Header size: eight 4-byte ints (32 bytes) plus the UTF-16 CSP name with its terminator.
        writer.Write(32 + cspName.Length);
        // The header's eight ints, with flags 0x10 and key size 128.
        foreach (var value in new[] { 0x10, 0, 0, 0, 128, 0, 0, 0 }) writer.Write(value);
        writer.Write(cspName);
        // The EncryptionData XML follows the header directly, with no length prefix.
        writer.Write(Encoding.UTF8.GetBytes(
            "<?xml version=\"1.0\" encoding=\"UTF-8\"?><EncryptionData xmlns=\"urn:schemas-microsoft-com:office:office\">" +
            "<EncryptionProvider Id=\"{11111111-2222-3333-4444-555555555555}\" Url=\"https://example.com/provider\">" +
            "<EncryptionProviderData>AAEC</EncryptionProviderData></EncryptionProvider></EncryptionData>"));
        // Verifier: salt, encrypted verifier, hash size and the encrypted hash.
        byte[] salt = [.. Enumerable.Range(1, 16).Select(x => (byte)x)];
        // After the XML the verifier starts: salt size 16 and the 16 salt bytes 1 to 16.
        writer.Write(16); writer.Write(salt);
        // The encrypted verifier takes 16 bytes.
        writer.Write(new byte[16]);
        // Hash size 20, then a 20-byte encrypted hash.
        writer.Write(20); writer.Write(new byte[20]);

        // A fresh stream over the written bytes starts the load at position 0.
        var loaded = ExtensibleEncryptionInfo.Load(new MemoryStream(info.ToArray()));

        Assert.True(loaded.IsValid);
        Assert.Equal("https://example.com/provider", loaded.EncryptionData.EncryptionProvider.Url);
        // The salt only comes back right if the loader finds where the XML ends and the verifier
        // begins.
        Assert.Equal(salt, loaded.Verifier.Salt);
    }
}
