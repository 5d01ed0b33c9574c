/*
 * Dapper data store over a connection opened once, at construction, from the provider. Initialize
 * runs each table configurator against that connection, then forces a save so that event handlers
 * are told. SaveChanges notifies every handler after a forced save or after a save that affected
 * rows.
 */
using Dapper;
using Cydevex.Extensions.Dapper;

namespace Cydevex.Translators.Azure.Dictionary.Dapper;

public sealed class TranslationDapperDataStore : DapperDataStore
{
    private readonly ITranslationDbConnectionProvider _configurator;

    private readonly IReadOnlyList<ITranslationDapperTableConfigurator> _modelBuilders;
    private readonly IReadOnlyList<ITranslationDataStoreEventHandler> _eventHandlers;


    public TranslationDapperDataStore(
        ITranslationDbConnectionProvider configurator,
        IReadOnlyList<ITranslationDapperTableConfigurator> modelBuilders,
        IReadOnlyList<ITranslationDataStoreEventHandler> eventHandlers) : base(configurator.Open())
    {
        _configurator = configurator;
        _modelBuilders = modelBuilders;
        _eventHandlers = eventHandlers;
    }

    public override void Initialize()
    {
        foreach (var builder in _modelBuilders)
        {
            builder.Initialize(base.Connection);
        }

        SaveChanges(true);
    }

    public override int SaveChanges(bool force = false)
    {
        var result = base.SaveChanges(force);
        // With force false and a result of 0, no handler runs; the base result is returned
        // unchanged either way.
        if (force || result > 0)
        {
            foreach (var eventHandler in _eventHandlers)
            {
                eventHandler.OnChanged(this);
            }
        }

        return result;
    }
}
