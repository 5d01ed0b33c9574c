/*
 * Metadata kinds for tag tokens: none, document structure, document property or embedded data.
 */
namespace Cydevex.Extensions.Text.Tags;

public enum MeteDataKind
{ 
    None,
    DocumentStructure,
    DocumentProperty,
    EmbedData,
}
