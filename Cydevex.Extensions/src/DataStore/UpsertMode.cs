/*
 * Two upsert modes, Insert and Update, each with a Japanese display name.
 */
using Cydevex.Extensions.EnumeratedType;

namespace Cydevex.Extensions.DataStore;

public enum UpsertMode
{
    [EnumDisplayName("追加")] 
    Insert,
    
    [EnumDisplayName("追加済み")] 
    Update,
}
