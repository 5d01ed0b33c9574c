/*
 * Dictionary data store that works on one SQLite connection, which the configurator opens when the
 * store is constructed. Initialize runs each model builder on that connection in list order, then
 * forces a save. A save notifies all event handlers when it is forced or when the base save
 * reports changes.
 */
using Cydevex.Extensions.Dapper;
using System.Collections.Generic;
using Cydevex.Extensions.Logging;

namespace Cydevex.Voices.Dictionary.Dapper;

/// <summary>
/// Dapper
/// </summary>
public class VoiceDapperDataStore : DapperDataStore
{
    private readonly IVoiceDapperConfigurator _configurator;
    private readonly IReadOnlyList<IVoiceDapperModelBuilder> _modelBuilders;
    private readonly IReadOnlyList<IVoiceDataStoreEventHandler> _eventHandlers;

    /// <summary>
    /// コンストラクター
    /// </summary>
    /// <param name="configurator"></param>
    /// <param name="modelBuilders"></param>
    /// <param name="eventHandlers"></param>
    public VoiceDapperDataStore(
        IVoiceDapperConfigurator configurator,
        IReadOnlyList<IVoiceDapperModelBuilder> modelBuilders,
        IReadOnlyList<IVoiceDataStoreEventHandler> eventHandlers)
        : base(configurator.Open())
    {
        _configurator = configurator;
        _modelBuilders = modelBuilders;
        _eventHandlers = eventHandlers;
    }


    /// <summary>
    /// 初期化
    /// </summary>
    public override void Initialize()
    {
        foreach (var h in _modelBuilders)
        {
            h.Initialize(Connection);
        }

        // Forced so the handlers are notified after setup even when the base save reports zero
        // changes.
        SaveChanges(true);
    }

    public override int SaveChanges(bool force = false)
    {
        int i = base.SaveChanges(force);
        // Example: an unforced save that returns 0 notifies no handler, while one that returns 3
        // notifies every handler and still returns 3.
        if (force || i > 0)
        {
            foreach (var handler in _eventHandlers)
            {
                handler.OnChanged(this);
            }
        }

        return i;
    }
}
