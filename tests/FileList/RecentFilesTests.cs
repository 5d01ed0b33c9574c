using Cydevex.Documents.DataModel;
using Cydevex.Extensions.IO;
using Cydevex.JukeDoX.FileList.MRU;
using Cydevex.JukeDoX4.Documents.FileList;
using Prism.Ioc;

namespace JukeDoX4.Tests.FileList;

public sealed class RecentFilesTests : IDisposable
{
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "jukedox4-recent-" + Guid.NewGuid().ToString("N"));

    public RecentFilesTests() => Directory.CreateDirectory(_dir);

    public void Dispose()
    {
        try { Directory.Delete(_dir, true); } catch (IOException) { }
    }

    [Fact]
    public async Task A_recent_file_chosen_on_the_file_list_opens_again()
    {
        var (a, b) = (Path.Combine(_dir, "a.txt"), Path.Combine(_dir, "b.txt"));
        File.WriteAllText(a, "a");
        File.WriteAllText(b, "b");
        var host = new FileListHost(_dir);
        var recent = host.Container.Resolve<MostRecentlyUsed>();
        await host.Factory.OpenFromPathAsync([a], CancellationToken.None);
        await host.Factory.OpenFromPathAsync([b], CancellationToken.None);
        recent.Save();

        var next = new FileListHost(_dir);
        await next.Container.Resolve<MostRecentlyUsed>().LoadAsync(CancellationToken.None);
        var viewModel = next.Container.Resolve<FileListViewModel>();
        viewModel.OpenRecentFile.Execute(viewModel.RecentFiles[1]);

        await FileListHost.WaitUntil(() => next.List.Count == 1 && next.List[0].Data.Value is not null);
        Assert.Equal("a", Assert.IsType<PlainTextDocumentData>(next.List[0].Data.Value).Content.Value);
        Assert.Equal([new DocumentOrigin(a), new DocumentOrigin(b)], viewModel.RecentFiles);
    }
}
