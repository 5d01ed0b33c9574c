using Cydevex.Extensions.IO;
using Cydevex.JukeDoX.FileList;
using Cydevex.JukeDoX4.Documents.FileList;
using Prism.Ioc;

namespace JukeDoX4.Tests.FileList;

public sealed class PlayListTests : IDisposable
{
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "jukedox4-playlist-" + Guid.NewGuid().ToString("N"));

    public PlayListTests() => Directory.CreateDirectory(_dir);

    public void Dispose()
    {
        try { Directory.Delete(_dir, true); } catch (IOException) { }
    }

    [Fact]
    public async Task The_saved_selection_stays_selected_when_later_entries_open_after_it()
    {
        var paths = new[] { "a.txt", "b.txt", "c.txt", "d.txt" }.Select(x => Path.Combine(_dir, x)).ToArray();
        foreach (var path in paths) File.WriteAllText(path, Path.GetFileNameWithoutExtension(path));
        var host = new FileListHost(_dir);
        var items = await host.Factory.OpenFromPathAsync(paths, CancellationToken.None);
        host.Container.Resolve<FileListSelector>().Select(items[1]);
        host.Container.Resolve<IFileListSaveService>().Save();

        var next = new FileListHost(_dir);
        await next.Container.Resolve<IFileListLoadService>().LoadAsync(CancellationToken.None);

        Assert.Equal(4, next.List.Count);
        Assert.Equal(new DocumentOrigin(paths[1]), next.Container.Resolve<FileListSelector>().Selected.Value?.DocumentOrigin);
    }
}
