/*
 * Supplies VoiceDapperDataStore instances for the dictionary. It keeps the configurator, model
 * builders and event handlers, and passes the same three to every store it creates.
 */
using System.Collections.Generic;
using Cydevex.Extensions.DataStore;

namespace Cydevex.Voices.Dictionary.Dapper;

/// <summary>
/// SQLite用データベースを提供
/// </summary>
public sealed class VoiceDapperDataStoreProvider : DataStoreProvider<VoiceDapperDataStore>, IVoiceDictionaryDataStoreProvider
{
    private readonly IVoiceDapperConfigurator _configurator;
    private readonly IReadOnlyList<IVoiceDapperModelBuilder> _modelBuilders;
    private readonly IReadOnlyList<IVoiceDataStoreEventHandler> _eventHandlers;

    public VoiceDapperDataStoreProvider(
        IVoiceDapperConfigurator configurator,
        IReadOnlyList<IVoiceDapperModelBuilder> modelBuilders,
        IReadOnlyList<IVoiceDataStoreEventHandler> eventHandlers)
    {
        _configurator = configurator;
        _modelBuilders = modelBuilders;
        _eventHandlers = eventHandlers;
    }

    /// <summary>
    /// Each new store calls the configurator's Open in its constructor, so each store gets its own
    /// open connection.
    /// </summary>
    protected override VoiceDapperDataStore CreateDataStore() => new(_configurator, _modelBuilders, _eventHandlers);
}
