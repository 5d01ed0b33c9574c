// Stands in for Dapper.FastCrud: Dapper.FastCrud.OrmConfiguration (entity registration).
using System.Collections.Concurrent;
using Dapper.FastCrud.Mappings;

namespace Dapper.FastCrud;

public static class OrmConfiguration
{
    private static readonly ConcurrentDictionary<Type, EntityMapping> Mappings = new();

    /// <summary>
    /// Registers an entity with no mapped property; the table name defaults to the type name.
    /// Only the properties set up through SetProperty are read and written.
    /// </summary>
    public static EntityMapping<TEntity> RegisterEntity<TEntity>()
    {
        var mapping = new EntityMapping<TEntity>();
        Mappings[typeof(TEntity)] = mapping;
        return mapping;
    }

    internal static EntityMapping GetMapping<TEntity>()
        => Mappings.TryGetValue(typeof(TEntity), out var mapping)
            ? mapping
            : throw new InvalidOperationException($"{typeof(TEntity).FullName} is not registered with OrmConfiguration.RegisterEntity.");
}
