/*
 * Checks that text read as plain ASCII and then given Japanese characters is saved as UTF-8,
 * without a byte-order mark, rather than in the encoding it was read with. One test overwrites the
 * source file. The other saves to a copy, restores the item from its JSON state in a new host and
 * saves it again. FileListHost supplies the factory, the save folder and the answers to save
 * prompts.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using Cydevex.Documents.DataModel;
using JukeDoX4.Tests.FileList;

namespace JukeDoX4.Tests.Documents;

public sealed class TextEncodingTests : IDisposable
{
    private readonly TempDirectory _dir = new();

    public void Dispose() => _dir.Dispose();

    [Fact]
    public async Task Japanese_typed_into_an_ascii_text_file_is_saved_over_it_as_utf8_and_read_back()
    {
        var txt = _dir.Write("memo.txt", "Hello\n");
        // allowOverWrite lets the save replace the source file itself; without it the copy goes to
        // the host's save folder, as the second test reads.
        var host = new FileListHost(_dir.Path, allowOverWrite: true);
        var item = Assert.Single(await host.Factory.OpenFromPathAsync([txt], CancellationToken.None));

        Assert.IsType<PlainTextDocumentData>(item.Data.Value).Content.Value = "Hello\nこんにちは\n";
        await item.SaveAsync(CancellationToken.None);

        Assert.Equal("Hello\nこんにちは\n"u8.ToArray(), File.ReadAllBytes(txt));
        // A second host with its own folder reopens the file, so the text must come from the saved
        // bytes.
        var reopened = Assert.Single(await new FileListHost(Path.Combine(_dir.Path, "next"), allowOverWrite: true).Factory.OpenFromPathAsync([txt], CancellationToken.None));
        Assert.Equal("Hello\nこんにちは\n", Assert.IsType<PlainTextDocumentData>(reopened.Data.Value).Content.Value);
    }

    [Fact]
    public async Task Japanese_typed_into_an_ascii_copy_restored_in_the_next_run_is_saved_as_utf8()
    {
        var txt = _dir.Write("memo.txt", "Hello\n");
        var host = new FileListHost(_dir.Path);
        var item = Assert.Single(await host.Factory.OpenFromPathAsync([txt], CancellationToken.None));
        Assert.IsType<PlainTextDocumentData>(item.Data.Value).Content.Value = "Hello again\n";
        await item.SaveAsync(CancellationToken.None);

        // This JSON is the item's state as kept between runs, and the new host restores the item
        // from it rather than from the file.
        var saved = (JsonObject)item.ToJsonObject(new JsonSerializerOptions(), false);
        var restored = await new FileListHost(_dir.Path).Factory.OpenSavedAsync(item.DocumentOrigin, saved, CancellationToken.None);
        Assert.IsType<PlainTextDocumentData>(restored.Data.Value).Content.Value = "Hello again\nこんにちは\n";
        await restored.SaveAsync(CancellationToken.None);

        // The u8 literal gives plain UTF-8 bytes, so the check also proves that no byte-order mark
        // was written.
        Assert.Equal("Hello again\nこんにちは\n"u8.ToArray(), File.ReadAllBytes(Path.Combine(host.Answers.SaveFolder, "memo.txt")));
    }
}
