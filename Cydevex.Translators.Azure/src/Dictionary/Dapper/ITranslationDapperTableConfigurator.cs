/*
 * Marker interface, with no members, for translation-store table configurators.
 */
using Dapper.FastCrud;
using Cydevex.Extensions.Dapper;

namespace Cydevex.Translators.Azure.Dictionary.Dapper;

public interface ITranslationDapperTableConfigurator : IDataStoreDapperTableConfigurator
{
}
