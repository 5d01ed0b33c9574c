/*
 * Creates a TranslationDapperDataStore for the DataStoreProvider base each time the base asks for
 * one. Every store gets the connection provider, table configurators and event handlers that were
 * handed to this provider's constructor.
 */
using Cydevex.Extensions.DataStore;
using Cydevex.Translators.Dictionary;

namespace Cydevex.Translators.Azure.Dictionary.Dapper;

public sealed class TranslationDapperDataStoreProvider : DataStoreProvider<TranslationDapperDataStore>,
    ITranslationDictionaryDataStoreProvider
{
    /// <summary>
    /// Despite its name, this holds the connection provider whose Open call gives each store its
    /// SQLite connection.
    /// </summary>
    private readonly ITranslationDbConnectionProvider _configurator;
    /// <summary>
    /// The same list instance goes to every store that is created.
    /// </summary>
    private readonly IReadOnlyList<ITranslationDapperTableConfigurator> _modelBuilders;
    private readonly IReadOnlyList<ITranslationDataStoreEventHandler> _eventHandlers;


    public TranslationDapperDataStoreProvider(
        ITranslationDbConnectionProvider configurator,
        IReadOnlyList<ITranslationDapperTableConfigurator> modelBuilders,
        IReadOnlyList<ITranslationDataStoreEventHandler> eventHandlers)
    {
        _configurator = configurator;
        _modelBuilders = modelBuilders;
        _eventHandlers = eventHandlers;
    }

    /// <summary>
    /// Every store created here gets the same dependency instances but opens its own connection
    /// through Open in its constructor.
    /// </summary>
    protected override TranslationDapperDataStore CreateDataStore()
        => new(_configurator, _modelBuilders, _eventHandlers);
}
