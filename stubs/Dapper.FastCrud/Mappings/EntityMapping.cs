// Stands in for Dapper.FastCrud: Dapper.FastCrud.Mappings.EntityMapping.
using System.Linq.Expressions;
using System.Reflection;

namespace Dapper.FastCrud.Mappings;

public abstract class EntityMapping
{
    /// <summary>
    /// The dialect defaults to SqLite here, whereas the library defaults to MsSql, and this stub
    /// writes double-quoted identifiers whatever dialect is set.
    /// </summary>
    internal SqlDialect Dialect { get; set; } = SqlDialect.SqLite;

    internal string TableName { get; set; } = "";

    internal List<PropertyMapping> Properties { get; } = [];
}

public sealed class EntityMapping<TEntity> : EntityMapping
{
    internal EntityMapping()
    {
        TableName = typeof(TEntity).Name;
    }

    public EntityMapping<TEntity> SetDialect(SqlDialect dialect)
    {
        Dialect = dialect;
        return this;
    }

    public EntityMapping<TEntity> SetTableName(string tableName)
    {
        TableName = tableName;
        return this;
    }

    public EntityMapping<TEntity> SetProperty<TProperty>(Expression<Func<TEntity, TProperty>> property, Action<PropertyMapping> propertySetup)
    {
        var member = (PropertyInfo)((MemberExpression)property.Body).Member;
        var mapping = Properties.Find(x => x.Property.Name == member.Name);
        if (mapping is null)
        {
            mapping = new PropertyMapping(member);
            Properties.Add(mapping);
        }

        propertySetup(mapping);
        return this;
    }
}
