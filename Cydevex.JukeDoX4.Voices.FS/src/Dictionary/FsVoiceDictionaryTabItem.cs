/*
 * Tab that hosts the FS voice dictionary editor. The constructor builds the view model's
 * dependencies from the application service provider and sets the control as the tab's content.
 * Unloaded then disposes the view model and the dictionary context.
 */
using Microsoft.Extensions.DependencyInjection;
using Cydevex.Extensions.DependencyInjection;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Primitives;
using Cydevex.Extensions.Runtime.Serialization;
using Cydevex.Extensions.Serialization.Yaml.Vsf;
using Cydevex.Extensions.Threading;
using Cydevex.Extensions.WPF.Prism;
using Cydevex.JukeDoX.Dictionary;
using Cydevex.JukeDoX4.Authentication;
using Cydevex.Voices.Dictionary.IO;
using Cydevex.Voices.FS;
using Cydevex.Voices.FS.Localization.Resources;
using Cydevex.Voices.FS.VoiceSource;
using Cydevex.Voices.Localization;
using Cydevex.Voices.Localization.Dictionary;
using System.Windows;
using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Voices.FS.Dictionary;

public sealed partial class FsVoiceDictionaryTabItem : TabItem
{
    public FsVoiceDictionaryTabItem()
    {
        Unloaded += (_, _) => Dispose();
        Header = FsResources.DictionaryHeader;
        var provider = JukeDoXContext.ServiceProvider;
        using var scope = provider.CreateScope();
        var voiceApiService = scope.ServiceProvider.GetRequiredService<IFsVoiceService>();
        var dictionaryFile = new JsonDictionaryFile(null);
        var fsVoiceTestPlay = new FsVoiceTestPlay(voiceApiService);
        // The context is created from the root provider with the database name
        // "FsVoiceDictionary.db" at StorageLocation.Current, and the tab keeps it so it can be
        // disposed later.
        var context = ActivatorUtilities.CreateInstance<DictionaryEditorContext>(provider, "FsVoiceDictionary.db", StorageLocation.Current);
        _context = context;
        _viewModel = new FsVoiceDictionaryControlViewModel(dictionaryFile, fsVoiceTestPlay, new VoiceDictionaryImportDialogService(), context);
        Content = new FsVoiceDictionaryControl(_viewModel);
    }

    private readonly DictionaryEditorContext _context;

    private readonly FsVoiceDictionaryControlViewModel _viewModel;

    private bool _disposed;

    private void Dispose()
    {
        // The flag is checked and set under the lock, so repeated Unloaded events run the cleanup
        // below only once.
        lock (this)
        {
            if (_disposed) return;
            _disposed = true;
        }
        _viewModel.Dispose();
        _context.DisposeAsync().WhenAll();
        GC.SuppressFinalize(this);
    }
}
