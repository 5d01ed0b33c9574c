using System.Security.Cryptography;
using DocumentFormat.OpenXml.Packaging;
using Cydevex.Documents.Docx;
using Cydevex.Documents.OpenXml.Encryption;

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

            Assert.True(DocxApi.IsEncrypted(file));
            Assert.False(DocxApi.VerifyPassword(file, "wrong"));
            Assert.True(DocxApi.VerifyPassword(file, "ひみつ"));
            Assert.Throws<CryptographicException>(() => new ReadOnlyEncryptedOpenXmlStream(file, "wrong"));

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
            Assert.Equal(("漢字", "かんじ"), DocxApi.GetRubies(document).Select(x => (x.RubyBase, x.RubyContent)).Single());
        }
        finally
        {
            directory.Delete(true);
        }
    }
}
