/*
 * Drives RecordingModel as the recording dialog would and checks the WAV files it writes, the
 * output folder kept for the next recording, and the path proposed when a file already exists.
 * Each recording test builds a PlaybackHost in a temporary folder, with a Grade that has
 * FunctionRecording and FunctionVoiceFinespeech set. It opens the book through
 * PlaybackTests.OpenBook, wraps chapters in an OutlineTextRecordingSource, sets options on the
 * model and awaits Save. Audio sizes are checked against the trimmed chapter length times
 * PlaybackHost.BytesPerCharacter. Two tests record nothing: one splits text with
 * RecordingSplitter, and one checks that the record commands stay disabled without the recording
 * grade.
 */
using NAudio.Wave;
using Prism.Ioc;
using Cydevex.Documents.DataModel;
using Cydevex.Extensions.Processing;
using Cydevex.Extensions.Windows;
using Cydevex.Extensions.Windows.Audio.Recording;
using Cydevex.JukeDoX4.Authentication.Types;
using Cydevex.JukeDoX4.Recording;
using Cydevex.JukeDoX4.Recording.Options.Splitting;
using Cydevex.JukeDoX4.Recording.Setting;
using Cydevex.JukeDoX4.Recording.Sources;
using Cydevex.Voices.Playback;

namespace JukeDoX4.Tests.Playback;

/// <summary>
/// Recording to WAV through the recording dialog's model, as the dialog drives it.
/// </summary>
public sealed class RecordingTests : IDisposable
{
    /// <summary>
    /// Each test instance gets its own temporary folder. The host, the opened book and every
    /// recording output are placed under it, so Dispose removes them together.
    /// </summary>
    private readonly string _dir = Directory.CreateTempSubdirectory("jukedox4-rec-").FullName;

    public void Dispose()
    {
        // The delete is recursive. An IOException, such as one from a file still held open, is
        // swallowed so cleanup doesn't fail the test.
        try { Directory.Delete(_dir, true); } catch (IOException) { }
    }

    /// <summary>
    /// Every test builds the model the same way, with its services resolved from the host's
    /// container. Shell is created new for each model rather than resolved.
    /// </summary>
    private static RecordingModel CreateModel(PlaybackHost host, IRecordingSource source) =>
        new(source,
            host.Container.Resolve<ILockProcessService>(),
            host.Container.Resolve<RecordingSettingOwner>(),
            host.Container.Resolve<EncodeProfiles>(),
            host.Container.Resolve<ReadingBuilder>(),
            new Shell());

    /// <summary>
    /// Opens a written WAV, requires 22050 Hz, 16-bit, mono, and returns the byte length of its
    /// audio data. At 2 bytes per sample, one second is 44100 bytes.
    /// </summary>
    private static long DataLength(string wav)
    {
        using var reader = new WaveFileReader(wav);
        Assert.Equal(new WaveFormat(22050, 16, 1), reader.WaveFormat);
        return reader.Length;
    }

    [Fact]
    public async Task A_book_is_recorded_one_wav_per_chapter_named_by_the_template()
    {
        using var host = new PlaybackHost(_dir, Grade.Free with { FunctionRecording = true, FunctionVoiceFinespeech = true });
        var item = await PlaybackTests.OpenBook(host, _dir);
        var book = (OutlineDocumentData)item.Data.Value!;
        var folder = Directory.CreateDirectory(Path.Combine(_dir, "out", "book")).FullName;
        using var model = CreateModel(host, new OutlineTextRecordingSource(item, book, book.Chapters));

        model.FormatOption.SelectedEncodeProfile.Value = WaveEncodeProfile.WavDefault;
        model.ChapterOption.EnablePerChapter.Value = true;
        model.SaveFolderOption.SaveFolder.Value = folder;
        // A tag no variable knows is dropped from the names.
        model.SaveFolderOption.SaveFolderNameTemplate.Value = "<i>-<c><zz>";
        var result = await model.Save();

        // The book opens with an empty chapter, which takes a number but makes no file.
        var chapters = book.Chapters.Select((chapter, i) => (Chapter: chapter, File: $"{i + 1}-{chapter.ChapterName.Value}.wav"))
            .Where(x => x.Chapter.ChapterContent.Value.Trim().Length > 0).ToArray();
        Assert.Equal(new RecordingResult(true, false, true, folder), result);
        // File names are compared after sorting, so listing order doesn't matter. '<i>' gives the
        // one-based chapter position and '<c>' the chapter name, so a second chapter named X
        // becomes '2-X.wav'.
        Assert.Equal(chapters.Select(x => x.File).Order(), Directory.GetFiles(folder).Select(Path.GetFileName).Order());
        // Each file's data length must equal its trimmed chapter text length times
        // BytesPerCharacter; 10 characters give 10 × BytesPerCharacter bytes.
        Assert.Equal(chapters.Select(x => (long)x.Chapter.ChapterContent.Value.Trim().Length * PlaybackHost.BytesPerCharacter),
            chapters.Select(x => DataLength(Path.Combine(folder, x.File))));
        // The parent of the folder is the next recording's starting point.
        Assert.Equal(Path.Combine(_dir, "out"), host.Container.Resolve<RecordingSettingOwner>().SaveFolderBase.FullPath);
    }

    [Fact]
    public async Task A_wav_recording_creates_the_default_folder_named_after_the_document()
    {
        using var host = new PlaybackHost(_dir, Grade.Free with { FunctionRecording = true, FunctionVoiceFinespeech = true });
        var item = await PlaybackTests.OpenBook(host, _dir);
        var book = (OutlineDocumentData)item.Data.Value!;
        // Only SaveFolderBase is set, not SaveFolder. The model must therefore build the output
        // folder from the base plus the document name, here 'book'.
        host.Container.Resolve<RecordingSettingOwner>().SaveFolderBase = Path.Combine(_dir, "base");
        using var model = CreateModel(host, new OutlineTextRecordingSource(item, book, book.Chapters));

        model.FormatOption.SelectedEncodeProfile.Value = WaveEncodeProfile.WavDefault;
        model.ChapterOption.EnablePerChapter.Value = true;
        var result = await model.Save();

        var folder = Path.Combine(_dir, "base", "book");
        Assert.Equal(new RecordingResult(true, false, true, folder), result);
        // Three WAV files, one for each chapter that has text.
        Assert.Equal(3, Directory.GetFiles(folder, "*.wav").Length);
    }

    [Fact]
    public async Task The_folder_of_a_recorded_file_is_remembered_for_the_next_recording()
    {
        using var host = new PlaybackHost(_dir, Grade.Free with { FunctionRecording = true, FunctionVoiceFinespeech = true });
        var item = await PlaybackTests.OpenBook(host, _dir);
        var book = (OutlineDocumentData)item.Data.Value!;
        // Only chapters with text; the first two are each recorded on their own.
        var chapters = book.Chapters.Where(x => x.ChapterContent.Value.Trim().Length > 0).ToArray();
        var setting = host.Container.Resolve<RecordingSettingOwner>();
        setting.UseDefaultSaveFolder = true;
        var folder = Directory.CreateDirectory(Path.Combine(_dir, "recorded")).FullName;

        // The first model is disposed before the next one is built, so the folder the next one
        // starts in must come from the settings.
        using (var model = CreateModel(host, new OutlineTextRecordingSource(item, book, [chapters[0]])))
        {
            model.FormatOption.SelectedEncodeProfile.Value = WaveEncodeProfile.WavDefault;
            // SelectFile picks a single output path instead of a folder.
            model.SaveFileOption.SelectFile(Path.Combine(folder, "chapter.wav"));
            var result = await model.Save();
            Assert.True(result.Recorded);
        }

        Assert.Equal(chapters[0].ChapterContent.Value.Trim().Length * PlaybackHost.BytesPerCharacter, DataLength(Path.Combine(folder, "chapter.wav")));
        using var next = CreateModel(host, new OutlineTextRecordingSource(item, book, [chapters[1]]));
        // The new model starts in the folder of the file just recorded.
        Assert.Equal(folder, next.SaveFileOption.SaveFolder.Value);
    }

    [Fact]
    public async Task With_the_initial_fix_on_a_new_recording_does_not_take_the_name_of_an_existing_file()
    {
        using var host = new PlaybackHost(_dir, Grade.Free with { FunctionRecording = true, FunctionVoiceFinespeech = true });
        var item = await PlaybackTests.OpenBook(host, _dir);
        var book = (OutlineDocumentData)item.Data.Value!;
        host.Container.Resolve<RecordingSettingOwner>().InitialFixSavePath = true;
        string taken;
        // This model is built only to read the path it proposes; it records nothing.
        using (var model = CreateModel(host, new OutlineTextRecordingSource(item, book, book.Chapters)))
            taken = model.SaveFileOption.SaveFile.Value;
        Directory.CreateDirectory(Path.GetDirectoryName(taken)!);
        // An empty file at that path makes the name taken for the next model.
        File.WriteAllText(taken, "");

        using var next = CreateModel(host, new OutlineTextRecordingSource(item, book, book.Chapters));
        Assert.NotEqual(taken, next.SaveFileOption.SaveFile.Value);
        // The next model proposes a different path and does not flag overwriting.
        Assert.False(next.SaveFileOption.OverWriting.Value);
    }

    [Fact]
    public void The_question_exclamation_and_single_quote_splitters_cut_at_their_own_marks()
    {
        // Each splitter cuts only at its own mark. The question splitter cuts after '？' but not
        // '！', and the exclamation splitter the reverse. The single-quote splitter cuts before the
        // opening quote and after the closing one, keeping the quoted part whole.
        Assert.Equal(["本当？", "はい！です"], RecordingSplitter.SplitText("本当？はい！です", [RecordingSplitters.Question]).Select(x => x.Value));
        Assert.Equal(["本当？はい！", "です"], RecordingSplitter.SplitText("本当？はい！です", [RecordingSplitters.Exclamation]).Select(x => x.Value));
        Assert.Equal(["彼は", "'はい'", "と言った"], RecordingSplitter.SplitText("彼は'はい'と言った", [RecordingSplitters.SingleQuote]).Select(x => x.Value));
    }

    [Fact]
    public void Recording_stays_locked_without_the_grade()
    {
        using var host = new PlaybackHost(_dir, Grade.Free with { FunctionVoiceFinespeech = true });

        var service = host.Container.Resolve<RecordService>();

        // FunctionRecording is left out of the grade, so the lock reports that recording is
        // unavailable and both record commands stay disabled.
        Assert.False(host.Container.Resolve<IRecordingFunctionLock>().CanRecord.Value);
        Assert.False(service.RecordFile.CanExecute.Value);
        Assert.False(service.RecordSelectedFile.CanExecute.Value);
    }
}
