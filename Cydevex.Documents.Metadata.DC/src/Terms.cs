/*
 * Holds the dcterms namespace and the fifty-five term names that DublinCore.Create matches
 * against. Fifteen of the local names, such as title and date, also appear in Scheme, and only the
 * namespace keeps the two apart when XName values are compared.
 */
using System.Xml.Linq;

namespace Cydevex.Documents.Metadata.DC;

/// <summary>
/// Field names mirror local names, so each pairs with the DublinCoreType member of the same name
/// prefixed DcTerms. The field name itself plays no part in matching; only the string passed to
/// GetName does.
/// </summary>
internal static class Terms
{
    /// <summary>
    /// Must precede every field below, because static field initializers run in declaration order.
    /// A name built before dcterms is assigned would call GetName on null and fail the type
    /// initializer.
    /// </summary>
    public static readonly XNamespace dcterms = XNamespace.Get("http://purl.org/dc/terms/");
    
    /// <summary>
    /// The @ prefix only lets the keyword abstract serve as a field name; the XML local name is
    /// still "abstract".
    /// </summary>
    public static readonly XName @abstract = dcterms.GetName("abstract");
    public static readonly XName accessRights = dcterms.GetName("accessRights");
    public static readonly XName accrualMethod = dcterms.GetName("accrualMethod");
    public static readonly XName accrualPeriodicity = dcterms.GetName("accrualPeriodicity");
    public static readonly XName accrualPolicy = dcterms.GetName("accrualPolicy");
    public static readonly XName alternative = dcterms.GetName("alternative");
    public static readonly XName audience = dcterms.GetName("audience");
    public static readonly XName available = dcterms.GetName("available");
    public static readonly XName bibliographicCitation = dcterms.GetName("bibliographicCitation");
    public static readonly XName conformsTo = dcterms.GetName("conformsTo");
    /// <summary>
    /// Declared out of alphabetical order. Declaration order here has no effect on matching, since
    /// Create refers to each field by name.
    /// </summary>
    public static readonly XName date = dcterms.GetName("date");
    public static readonly XName coverage = dcterms.GetName("coverage");
    public static readonly XName created = dcterms.GetName("created");
    public static readonly XName creator = dcterms.GetName("creator");
    public static readonly XName contributor = dcterms.GetName("contributor");
    public static readonly XName dateAccepted = dcterms.GetName("dateAccepted");
    public static readonly XName dateCopyrighted = dcterms.GetName("dateCopyrighted");
    public static readonly XName dateSubmitted = dcterms.GetName("dateSubmitted");
    public static readonly XName description = dcterms.GetName("description");
    public static readonly XName educationLevel = dcterms.GetName("educationLevel");
    public static readonly XName extent = dcterms.GetName("extent");
    public static readonly XName format = dcterms.GetName("format");
    public static readonly XName hasFormat = dcterms.GetName("hasFormat");
    public static readonly XName hasPart = dcterms.GetName("hasPart");
    public static readonly XName hasVersion = dcterms.GetName("hasVersion");
    public static readonly XName identifier = dcterms.GetName("identifier");
    public static readonly XName instructionalMethod = dcterms.GetName("instructionalMethod");
    public static readonly XName isFormatOf = dcterms.GetName("isFormatOf");
    public static readonly XName isPartOf = dcterms.GetName("isPartOf");
    public static readonly XName isReferencedBy = dcterms.GetName("isReferencedBy");
    public static readonly XName isReplacedBy = dcterms.GetName("isReplacedBy");
    public static readonly XName isRequiredBy = dcterms.GetName("isRequiredBy");
    public static readonly XName isVersionOf = dcterms.GetName("isVersionOf");
    public static readonly XName issued = dcterms.GetName("issued");
    public static readonly XName language = dcterms.GetName("language");
    public static readonly XName license = dcterms.GetName("license");
    public static readonly XName mediator = dcterms.GetName("mediator");
    public static readonly XName medium = dcterms.GetName("medium");
    public static readonly XName modified = dcterms.GetName("modified");
    public static readonly XName provenance = dcterms.GetName("provenance");
    public static readonly XName publisher = dcterms.GetName("publisher");
    public static readonly XName references = dcterms.GetName("references");
    public static readonly XName relation = dcterms.GetName("relation");
    public static readonly XName replaces = dcterms.GetName("replaces");
    public static readonly XName requires = dcterms.GetName("requires");
    public static readonly XName rights = dcterms.GetName("rights");
    public static readonly XName rightsHolder = dcterms.GetName("rightsHolder");
    public static readonly XName source = dcterms.GetName("source");
    public static readonly XName spatial = dcterms.GetName("spatial");
    public static readonly XName subject = dcterms.GetName("subject");
    public static readonly XName tableOfContents = dcterms.GetName("tableOfContents");
    public static readonly XName temporal = dcterms.GetName("temporal");
    public static readonly XName title = dcterms.GetName("title");
    public static readonly XName type = dcterms.GetName("type");
    /// <summary>
    /// To support a new term, add its field here, a DublinCoreType member and a Create arm. A field
    /// on its own is never matched, since Create tests only the fields it lists.
    /// </summary>
    public static readonly XName valid = dcterms.GetName("valid");
}
