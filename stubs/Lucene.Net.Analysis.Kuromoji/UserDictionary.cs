// Stands in for Lucene.Net.Analysis.Kuromoji: Lucene.Net.Analysis.Ja.Dict.UserDictionary (only passed as null).
namespace Lucene.Net.Analysis.Ja.Dict;

public sealed class UserDictionary
{
}
