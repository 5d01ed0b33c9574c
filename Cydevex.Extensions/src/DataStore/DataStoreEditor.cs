/*
 * Binds one editor object to the TEntity set of a data store for a list-and-form screen. The
 * constructor loads the set, wraps its local entities in selectable items and builds reactive
 * flags from three sources: the set's change count, the editor's property changes and the number
 * of selected items. Picking an item copies it into the editor. While AutoSave is on, valid edits
 * to an entity already in the store are written back at once. The store and every subscription are
 * added to _d and released together.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Collections.ObjectModel;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using Cydevex.SourceGenerators.Disposable;
using Reactive.Bindings;

namespace Cydevex.Extensions.DataStore
{
    [Disposable("_d")]
    public sealed partial class DataStoreEditor<TEntity, TEntityEditor> : ObservableObject
        where TEntity : class, IDataStoreItem
        where TEntityEditor : class, IDataStoreItemEditor<TEntity>, new()
    {

        public DataStoreEditor(IDataStore dbContext, TEntityEditor editor)
        {
            // The store is added to _d, so disposing this editor disposes the store as well.
            DataStore = dbContext.AddTo(_d);
            DataSet = dbContext.Set<TEntity>();
            DataSet.Load();

            // If the editor's current result matches a stored entity, the editor is refilled from
            // that stored entity.
            var foundEntity = DataSet.Find(editor.GetResult());
            if (foundEntity is not null)
            {
                editor.UpdateAll(foundEntity);
            }

            Editing = editor;

            Items = DataSet.Local.ToConverted(x => new SelectableItem<TEntity>(x)).AddTo(_d);
            // Any property change on an item triggers a fresh count of selected items; the seed is
            // the count at construction.
            var selectedCounter =
                Items.ObserveElement(
                        (e, o) => e.PropertyChangedAsObservable().Select(x => e).Subscribe(o)
                    ).Select(_ => Items.Count(x => x.Selected))
                .ToReadOnlyReactivePropertySlim(Items.Count(x => x.Selected))
                .AddTo(_d);
            // Both sources replay their latest value on subscribe, so the CombineLatest calls
            // below produce a value as soon as they are subscribed.
            var dataSetChanged = DataSet.Changes.Select(_ => Functional.None.Default)
                .ToReadOnlyReactivePropertySlim(Functional.None.Default, mode:ReactivePropertyMode.RaiseLatestValueOnSubscribe)
                .AddTo(_d);
            var editingChanged = Editing.PropertyChangedAsObservable()
                .ToReadOnlyReactivePropertySlim(mode:ReactivePropertyMode.RaiseLatestValueOnSubscribe)
                .AddTo(_d);

            Selected = new ReactivePropertySlim<SelectableItem<TEntity>>().AddTo(_d);
            HasChange = DataSet.Changes.Select(x => x > 0)
                .ToReadOnlyReactivePropertySlim(DataSet.Changes.Value > 0)
                .AddTo(_d);
            Mode = dataSetChanged.CombineLatest(editingChanged, GetMode)
                .ToReadOnlyReactivePropertySlim(GetMode(Functional.None.Default, null))
                .AddTo(_d);
            CanUpsert = dataSetChanged.CombineLatest(editingChanged, GetCanUpsert)
                .ToReadOnlyReactivePropertySlim(GetCanUpsert(Functional.None.Default, null))
                .AddTo(_d);
            CanRemove = selectedCounter.Select(x => x > 0).ToReadOnlyReactivePropertySlim(selectedCounter.Value > 0)
                .AddTo(_d);

            Selected
                .Subscribe(
                    entity =>
                    {
                        // Selected starts as null, and a null selection leaves the editor
                        // unchanged.
                        if (entity is not null)
                        {
                            Editing.UpdateAll(entity.Entity);
                        }
                    }
                )
                .AddTo(_d);

            editingChanged
                .Subscribe(_ => OnEdited())
                .AddTo(_d);

            // The parameters are ignored. Each trigger looks up the editor's result again, so
            // Update means the result already exists in the store.
            UpsertMode GetMode(Functional.None _, object? entity)
            {
                if (DataStore.Find(Editing.GetResult()) is not null)
                {
                    return UpsertMode.Update;
                }

                return UpsertMode.Insert;
            }

            // This is true only for a valid result that is not yet in the store; existing entities
            // are written through OnEdited instead.
            bool GetCanUpsert(Functional.None _, object? entity)
            {
                return Editing.IsValidate() && DataStore.Find(Editing.GetResult()) is null;
            }
        }

        public IDataStore DataStore { get; }
        public IDataStoreSet<TEntity> DataSet { get; }
        public IReadonlyObservableList<SelectableItem<TEntity>> Items { get; }


        public ReadOnlyReactivePropertySlim<bool> HasChange { get; }
        public ReactivePropertySlim<SelectableItem<TEntity>> Selected { get; }
        public TEntityEditor Editing { get; }
        public ReadOnlyReactivePropertySlim<UpsertMode> Mode { get; }

        public bool AutoSave { get; set; } = true;
        public ReadOnlyReactivePropertySlim<bool> CanUpsert { get; }
        public ReadOnlyReactivePropertySlim<bool> CanRemove { get; }


        /// <summary>
        /// UPSERT処理
        /// </summary>
        public void Upsert()
        {
            if (!Editing.IsValidate())
            {
                return;
            }

            var entity = Editing.GetResult();
            if (entity is null)
            {
                return;
            }


            // OnPropertyChanged is raised on this object, not on Editing, so it does not feed
            // editingChanged and cannot loop back into OnEdited.
            DataStore.Upsert(entity);
            // 削除して差し込みたいのであえてそうしてる
            OnPropertyChanged(nameof(Editing));
        }

        public void Remove()
        {
            // The selection is copied to an array before any removal starts; entities no longer
            // found in the store are skipped.
            var entities = Items.Where(x => x.Selected)
                .ToArray();
            if (entities.Length == 0)
            {
                return;
            }


            foreach (var editor in entities)
            {
                var entity = DataStore.Find(editor.Entity);
                if (entity is null)
                {
                    continue;
                }

                DataStore.Remove(entity);
            }
        }

        public void Save()
        {
            DataStore.SaveChanges();
        }

        public void Undo()
        {
            DataSet.Undo();
        }

        public void Reset()
        {
            // After the reset, the editor is refilled from the selected entity so the form matches
            // it again.
            DataSet.Reset();
            if (Selected.Value is not null)
            {
                Editing.UpdateAll(Selected.Value.Entity);
            }
        }

        private void OnEdited()
        {
            if (!Editing.IsValidate())
            {
                return;
            }

            var entity = Editing.GetResult();
            if (entity is null)
            {
                return;
            }

            // Only entities already in the store are saved here, and only while AutoSave is on;
            // new ones wait for Upsert.
            if (DataStore.Find(entity) is not null && AutoSave)
            {
                DataStore.Upsert(entity);
                // 削除して差し込みたいのであえてそうしてる
                OnPropertyChanged(nameof(Editing));
            }
        }
    }
}
