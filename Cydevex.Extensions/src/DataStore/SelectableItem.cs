/*
 * Wraps an entity with a Selected flag whose generated property raises PropertyChanged, which
 * DataStoreEditor counts to decide whether removal is possible.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Cydevex.Extensions.DataStore
{
    public sealed partial class SelectableItem<TEntity> : ObservableObject
        where TEntity : class, IDataStoreItem
    {
        public SelectableItem(TEntity entity)
        {
            Entity = entity;
        }

        public TEntity Entity { get; }

        [ObservableProperty]
        private bool _selected;
    }
}
