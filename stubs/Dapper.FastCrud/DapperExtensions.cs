// Stands in for Dapper.FastCrud: Dapper.FastCrud.DapperExtensions (CRUD calls), SQL built from the registered mapping
// and run through Dapper, values always passed as parameters.
using System.Data;
using Dapper.FastCrud.Mappings;

namespace Dapper.FastCrud;

public static class DapperExtensions
{
    /// <summary>All rows of the entity's table.</summary>
    public static IEnumerable<TEntity> Find<TEntity>(this IDbConnection connection)
    {
        var mapping = OrmConfiguration.GetMapping<TEntity>();
        return connection.Query<TEntity>($"SELECT {Columns(mapping)} FROM {Quote(mapping.TableName)}");
    }

    /// <summary>The row with the keys of the given entity, or null when there is none.</summary>
    public static TEntity? Get<TEntity>(this IDbConnection connection, TEntity entityKeys)
    {
        var mapping = OrmConfiguration.GetMapping<TEntity>();
        return connection.QueryFirstOrDefault<TEntity>(
            $"SELECT {Columns(mapping)} FROM {Quote(mapping.TableName)} WHERE {KeyCondition(mapping)}",
            Parameters(mapping, entityKeys, keysOnly: true));
    }

    public static void Insert<TEntity>(this IDbConnection connection, TEntity entityToInsert)
    {
        var mapping = OrmConfiguration.GetMapping<TEntity>();
        var columns = string.Join(", ", mapping.Properties.Select(x => Quote(x.DatabaseColumnName)));
        var values = string.Join(", ", mapping.Properties.Select(x => "@" + x.Property.Name));
        connection.Execute(
            $"INSERT INTO {Quote(mapping.TableName)} ({columns}) VALUES ({values})",
            Parameters(mapping, entityToInsert, keysOnly: false));
    }

    /// <summary>Writes the non-key columns of the row with the entity's keys; false when no row has them.</summary>
    public static bool Update<TEntity>(this IDbConnection connection, TEntity entityToUpdate)
    {
        var mapping = OrmConfiguration.GetMapping<TEntity>();
        var assignments = string.Join(", ", mapping.Properties
            .Where(x => !x.IsPrimaryKey)
            .Select(x => $"{Quote(x.DatabaseColumnName)} = @{x.Property.Name}"));
        return connection.Execute(
            $"UPDATE {Quote(mapping.TableName)} SET {assignments} WHERE {KeyCondition(mapping)}",
            Parameters(mapping, entityToUpdate, keysOnly: false)) > 0;
    }

    /// <summary>Deletes the row with the entity's keys; false when no row has them.</summary>
    public static bool Delete<TEntity>(this IDbConnection connection, TEntity entityToDelete)
    {
        var mapping = OrmConfiguration.GetMapping<TEntity>();
        return connection.Execute(
            $"DELETE FROM {Quote(mapping.TableName)} WHERE {KeyCondition(mapping)}",
            Parameters(mapping, entityToDelete, keysOnly: true)) > 0;
    }

    private static string Quote(string identifier) => "\"" + identifier.Replace("\"", "\"\"") + "\"";

    // Columns are read back under the property names, so Dapper fills the mapped properties.
    private static string Columns(EntityMapping mapping)
        => string.Join(", ", mapping.Properties.Select(x => $"{Quote(x.DatabaseColumnName)} AS {Quote(x.Property.Name)}"));

    private static string KeyCondition(EntityMapping mapping)
    {
        var keys = mapping.Properties.Where(x => x.IsPrimaryKey).ToArray();
        if (keys.Length == 0) throw new InvalidOperationException($"{mapping.TableName} has no primary key mapped.");
        return string.Join(" AND ", keys.Select(x => $"{Quote(x.DatabaseColumnName)} = @{x.Property.Name}"));
    }

    private static DynamicParameters Parameters<TEntity>(EntityMapping mapping, TEntity entity, bool keysOnly)
    {
        var parameters = new DynamicParameters();
        foreach (var property in mapping.Properties.Where(x => !keysOnly || x.IsPrimaryKey))
        {
            parameters.Add(property.Property.Name, property.Property.GetValue(entity));
        }

        return parameters;
    }
}
