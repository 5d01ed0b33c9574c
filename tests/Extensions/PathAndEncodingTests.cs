/*
 * Checks DirectoryPath helpers on a real folder, the JSON form of DirectoryPath, FilePath and
 * DocumentOrigin, also as dictionary keys, and encoding detection of Japanese text. Each test
 * instance creates its own temp subfolder and deletes it with its contents on Dispose.
 */
using System.Text;
using System.Text.Json;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Text;

namespace JukeDoX4.Tests.Extensions;

public sealed class PathAndEncodingTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("jukedox4-ext-").FullName;

    public void Dispose() => Directory.Delete(_dir, true);

    /// <summary>
    /// Using DocumentOrigin as a dictionary key makes System.Text.Json write it as a property name,
    /// which needs key conversion as well as the plain value form.
    /// </summary>
    private sealed record Holder(DirectoryPath Folder, Dictionary<DocumentOrigin, int> Positions);

    [Fact]
    public void A_sub_directory_that_exists_gets_an_alternative_name()
    {
        DirectoryPath root = _dir;
        var sub = root.GetSubDirectory("book").EnsureExists();

        // Because "book" already exists, the expected free name appends " (1)", and the existing
        // folder is left in place.
        var alternative = sub.EnsureNotExists();

        Assert.True(sub.Exists());
        Assert.Equal(Path.Combine(_dir, "book (1)"), alternative.ToString());
        // The explicit cast turns the FilePath into a string so it can be compared with the
        // combined path.
        Assert.Equal(Path.Combine(_dir, "book", "a.txt"), (string?)sub.GetFile("a.txt"));
        Assert.Equal(root, sub.Directory());
    }

    [Fact]
    public void Paths_and_document_origins_round_trip_through_json_also_as_keys()
    {
        // One origin has an entry path inside an archive and the other has none, so both forms
        // must survive as keys.
        var holder = new Holder(_dir, new() { [new DocumentOrigin("/a/b.zip", "c/ncc.html")] = 3, [new DocumentOrigin("/a/d.txt")] = 4 });

        var back = JsonSerializer.Deserialize<Holder>(JsonSerializer.Serialize(holder))!;

        Assert.Equal(holder.Folder, back.Folder);
        Assert.Equal(3, back.Positions[new DocumentOrigin("/a/b.zip", "c/ncc.html")]);
        Assert.Equal(4, back.Positions[new DocumentOrigin("/a/d.txt")]);
    }

    [Fact]
    public void File_paths_round_trip_through_json_as_dictionary_keys()
    {
        var positions = new Dictionary<FilePath, int> { [Path.Combine(_dir, "a.txt")] = 1 };

        var back = JsonSerializer.Deserialize<Dictionary<FilePath, int>>(JsonSerializer.Serialize(positions))!;

        Assert.Equal(1, back[Path.Combine(_dir, "a.txt")]);
    }

    [Theory]
    [InlineData("shift_jis")]
    [InlineData("utf-8")]
    public async Task Japanese_text_is_read_in_its_detected_encoding(string encodingName)
    {
        // Runs before Shift_JIS is looked up below, because on .NET that encoding is available
        // only once a code-page provider is registered.
        CodePageInitializer.Initialize();
        const string text = "吾輩は猫である。名前はまだ無い。どこで生れたかとんと見当がつかぬ。何でも薄暗いじめじめした所でニャーニャー泣いていた事だけは記憶している。";
        using var stream = new MemoryStream(Encoding.GetEncoding(encodingName).GetBytes(text));

        var encoding = await EncodingDetector.GetEncodingAsync(stream, CancellationToken.None);

        // Detection must leave the stream at position 0, because ReadStringAsync then reads the
        // same stream from its start.
        Assert.Equal(0, stream.Position);
        Assert.Equal(Encoding.GetEncoding(encodingName).CodePage, encoding!.CodePage);
        Assert.Equal(text, await EncodingDetector.ReadStringAsync(stream, CancellationToken.None));
    }
}
