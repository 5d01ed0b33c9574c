// Stands in for Dapper.FastCrud: Dapper.FastCrud.SqlDialect.
namespace Dapper.FastCrud;

public enum SqlDialect
{
    MsSql,
    MySql,
    SqLite,
    PostgreSql,
}
