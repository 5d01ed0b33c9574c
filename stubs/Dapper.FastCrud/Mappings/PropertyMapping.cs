// Stands in for Dapper.FastCrud: Dapper.FastCrud.Mappings.PropertyMapping.
using System.Reflection;

namespace Dapper.FastCrud.Mappings;

public sealed class PropertyMapping
{
    internal PropertyMapping(PropertyInfo property)
    {
        Property = property;
        DatabaseColumnName = property.Name;
    }

    internal PropertyInfo Property { get; }

    internal string DatabaseColumnName { get; private set; }

    internal bool IsPrimaryKey { get; private set; }

    public PropertyMapping SetDatabaseColumnName(string columnName)
    {
        DatabaseColumnName = columnName;
        return this;
    }

    public PropertyMapping SetPrimaryKey(bool isPrimaryKey = true)
    {
        IsPrimaryKey = isPrimaryKey;
        return this;
    }
}
