using Prism.Ioc;
using Cydevex.Documents.DAISY2;
using Cydevex.Documents.DAISY2.NCC;
using Cydevex.Documents.DataModel;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Processing;
using Cydevex.Extensions.WPF.Prism.Ioc;
using Cydevex.JukeDoX4.Authentication.Types;
using Cydevex.JukeDoX4.Exports.Daisy;
using Cydevex.JukeDoX4.Exports.Daisy.Dialog;
using Cydevex.JukeDoX4.Exports.Daisy.Generator;
using Cydevex.Voices.Playback;

namespace JukeDoX4.Tests.Playback;

/// <summary>
/// DAISY 2.02 export of a book, as the export dialog starts it. The book's audio is MP3 made by
/// Media Foundation, a Windows component, and the encoder's thread ends the process when the
/// component is missing, so the export runs on Windows only.
/// </summary>
public sealed class DaisyExportTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("daisy036-").FullName;

    public void Dispose()
    {
        try { Directory.Delete(_dir, true); } catch (IOException) { }
    }

    [Fact]
    public async Task A_book_is_exported_as_daisy2_with_a_heading_per_chapter()
    {
        if (!OperatingSystem.IsWindows()) return;

        using var host = new PlaybackHost(_dir, Grade.Free with { FunctionExportDaisy = true, FunctionVoiceFinespeech = true });
        host.Container.RegisterJsonOption<DaisyExportSetting, DaisyExportSettingOwner>();
        var item = await PlaybackTests.OpenBook(host, _dir);
        var folder = Path.Combine(_dir, "daisy", "book");
        var log = new List<string>();

        Daisy2ExportResult result;
        using (var generator = new Daisy2Generator(host.Container.Resolve<ILockProcessService>(), host.Container.Resolve<ReadingBuilder>(),
                   host.Container.Resolve<DaisyExportSettingOwner>(), item, item.Data.Value!)
               {
                   SaveFolder = folder,
                   DocumentTitle = "本",
                   Creator = "作成者",
                   Identifier = "book-1",
                   Generator = "JukeDoX4",
                   Language = KnownLanguageTags.Japanese,
               })
        using (generator.Errors.Subscribe(log.Add))
        {
            result = await generator.ExportAsync();
        }

        Assert.Contains(log, x => x.StartsWith("チャプターの内容を出力しました。 チャプター名: 三章"));
        Assert.True(result.Succeed);
        using var book = Daisy2.Open(Assert.Single(Daisy2.Find(folder)));
        Assert.Equal(["本", "一章", "二章", "三章"], book.NccDocument.Navigation.OfType<NccHeading>().Select(x => x.Name));
        Assert.Equal("JukeDoX4", book.NccDocument.Metadata.KnownMetadata[Daisy2NccMetadata.Generator].Content);
        Assert.Contains(book.GetTextByChapter(), x => x.Text.Contains("二章の本文。"));
        Assert.Equal(Path.Combine(_dir, "daisy"), host.Container.Resolve<DaisyExportSettingOwner>().SaveFolderBase.FullPath);
    }
}
