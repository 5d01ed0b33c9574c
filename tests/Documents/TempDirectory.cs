/*
 * Gives a test its own empty folder under the system temp path, named with a new GUID so that
 * tests running side by side get separate folders. Tests write plain files or zip archives into
 * it, and disposing deletes the folder with everything in it.
 */
namespace JukeDoX4.Tests.Documents;

/// <summary>
/// A fresh folder under the system temp path, deleted with everything in it on dispose.
/// </summary>
internal sealed class TempDirectory : IDisposable
{
    public TempDirectory()
    {
        Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "jukedox4-docs-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path);
    }

    public string Path { get; }

    public string Write(string name, string content)
    {
        var path = System.IO.Path.Combine(Path, name);
        // Creates any subfolders named in the path first, so a name such as "out/a.txt" can be
        // written.
        Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path)!);
        File.WriteAllText(path, content);
        return path;
    }

    public string Zip(string name, params (string Entry, string Content)[] entries)
    {
        var path = System.IO.Path.Combine(Path, name);
        using var zip = System.IO.Compression.ZipFile.Open(path, System.IO.Compression.ZipArchiveMode.Create);
        foreach (var (entry, content) in entries)
        {
            // The writer is disposed before the next entry is created, because a zip archive in
            // Create mode lets only one entry stream be open at a time.
            using var writer = new StreamWriter(zip.CreateEntry(entry).Open());
            writer.Write(content);
        }
        return path;
    }

    public void Dispose()
    {
        // An IOException, such as one from a file still held open, is swallowed so that cleanup
        // cannot fail the test, and the folder may then be left behind.
        try { Directory.Delete(Path, true); } catch (IOException) { }
    }
}
