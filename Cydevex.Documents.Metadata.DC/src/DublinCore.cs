/*
 * Turns one XML element into a typed Dublin Core metadata record. Create compares the element's
 * full name (namespace plus local name) against the fixed XName fields of Scheme, which cover the
 * dc element set, and Terms, which cover the dcterms vocabulary. On a match it builds an immutable
 * record holding the local name, the element's text and the matching DublinCoreType member. An
 * element whose name matches none of those fields gives null, so a caller looping over mixed
 * elements has to filter out nulls. Supporting a new term means adding the XName field, the enum
 * member and a switch arm together.
 */
using System.Xml.Linq;
using Cydevex.Documents.DataModel.Metadata;

namespace Cydevex.Documents.Metadata.DC;

/// <summary>
/// As a record, two instances are equal when Type, Name and Value are all equal. A with-expression
/// can copy an instance while changing any of the init-only properties.
/// </summary>
public record DublinCore : IMetadata
{
    /// <summary>
    /// Create always passes element.Name.LocalName as name and element.Value as value, but direct
    /// callers may pass any strings. The type is not checked against the name, so a record built
    /// here can hold Name "title" with Type DcCreator.
    /// </summary>
    public DublinCore(string name, string value, DublinCoreType type)
    {
        Name = name;
        // Stored as given; on the Create path it is never null, because XElement.Value returns a
        // string even for an empty element.
        Value = value;
        Type = type;
    }

    /// <summary>
    /// The only property that keeps the namespace. A dc title and a dcterms title both give Name
    /// "title", and only Type (DcTitle versus DcTermsTitle) tells them apart.
    /// </summary>
    public DublinCoreType Type { get; init; }

    /// <summary>
    /// Local name without namespace or prefix, e.g. "accessRights" for a dcterms accessRights
    /// element.
    /// </summary>
    public string Name { get; init; }

    /// <summary>
    /// Text content as XElement.Value returns it: the concatenation of all descendant text nodes.
    /// For a title element containing "A" followed by a child element with text "B", it is "AB".
    /// </summary>
    public string Value { get; init; }

    /// <summary>
    /// The discard ignores the switched value, and each arm instead tests its guard from top to
    /// bottom. Every XName listed is distinct, so at most one guard can hold and the order of arms
    /// does not change the result. XName instances are atomized, so == matches both namespace and
    /// local name; a "title" element in no namespace, or in the dcmitype namespace, falls through
    /// to null. Example: a dcterms modified element with text "v2" yields Name "modified", Value
    /// "v2", Type DcTermsModified. A null element throws NullReferenceException at the first Name
    /// access.
    /// </summary>
    public static DublinCore? Create(XElement element) => element.Name switch
    {
        _ when element.Name == Scheme.contributor => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcContributor),
        _ when element.Name == Scheme.coverage => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcCoverage),
        _ when element.Name == Scheme.creator => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcCreator),
        _ when element.Name == Scheme.date => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcDate),
        _ when element.Name == Scheme.description => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcDescription),
        _ when element.Name == Scheme.format => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcFormat),
        _ when element.Name == Scheme.identifier => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcIdentifier),
        _ when element.Name == Scheme.language => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcLanguage),
        _ when element.Name == Scheme.publisher => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcPublisher),
        _ when element.Name == Scheme.relation => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcRelation),
        _ when element.Name == Scheme.rights => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcRights),
        _ when element.Name == Scheme.source => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcSource),
        _ when element.Name == Scheme.subject => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcSubject),
        _ when element.Name == Scheme.title => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTitle),
        _ when element.Name == Scheme.type => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcType),
        // dcterms
        _ when element.Name == Terms.@abstract => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsAbstract),
        _ when element.Name == Terms.accessRights => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsAccessRights),
        _ when element.Name == Terms.accrualMethod => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsAccrualMethod),
        _ when element.Name == Terms.accrualPeriodicity => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsAccrualPeriodicity),
        _ when element.Name == Terms.accrualPolicy => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsAccrualPolicy),
        _ when element.Name == Terms.alternative => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsAlternative),
        _ when element.Name == Terms.audience => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsAudience),
        _ when element.Name == Terms.available => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsAvailable),
        _ when element.Name == Terms.bibliographicCitation => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsBibliographicCitation),
        _ when element.Name == Terms.conformsTo => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsConformsTo),
        _ when element.Name == Terms.contributor => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsContributor),
        _ when element.Name == Terms.coverage => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsCoverage),
        _ when element.Name == Terms.created => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsCreated),
        _ when element.Name == Terms.creator => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsCreator),
        _ when element.Name == Terms.date => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsDate),
        _ when element.Name == Terms.dateAccepted => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsDateAccepted),
        _ when element.Name == Terms.dateCopyrighted => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsDateCopyrighted),
        _ when element.Name == Terms.dateSubmitted => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsDateSubmitted),
        _ when element.Name == Terms.description => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsDescription),
        _ when element.Name == Terms.educationLevel => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsEducationLevel),
        _ when element.Name == Terms.extent => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsExtent),
        _ when element.Name == Terms.format => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsFormat),
        _ when element.Name == Terms.hasFormat => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsHasFormat),
        _ when element.Name == Terms.hasPart => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsHasPart),
        _ when element.Name == Terms.hasVersion => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsHasVersion),
        _ when element.Name == Terms.identifier => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsIdentifier),
        _ when element.Name == Terms.instructionalMethod => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsInstructionalMethod),
        _ when element.Name == Terms.isFormatOf => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsIsFormatOf),
        _ when element.Name == Terms.isPartOf => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsIsPartOf),
        _ when element.Name == Terms.isReferencedBy => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsIsReferencedBy),
        _ when element.Name == Terms.isReplacedBy => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsIsReplacedBy),
        _ when element.Name == Terms.isRequiredBy => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsIsRequiredBy),
        _ when element.Name == Terms.isVersionOf => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsIsVersionOf),
        _ when element.Name == Terms.issued => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsIssued),
        _ when element.Name == Terms.language => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsLanguage),
        _ when element.Name == Terms.license => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsLicense),
        _ when element.Name == Terms.mediator => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsMediator),
        _ when element.Name == Terms.medium => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsMedium),
        _ when element.Name == Terms.modified => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsModified),
        _ when element.Name == Terms.provenance => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsProvenance),
        _ when element.Name == Terms.publisher => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsPublisher),
        _ when element.Name == Terms.references => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsReferences),
        _ when element.Name == Terms.relation => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsRelation),
        _ when element.Name == Terms.replaces => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsReplaces),
        _ when element.Name == Terms.requires => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsRequires),
        _ when element.Name == Terms.rights => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsRights),
        _ when element.Name == Terms.rightsHolder => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsRightsHolder),
        _ when element.Name == Terms.source => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsSource),
        _ when element.Name == Terms.spatial => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsSpatial),
        _ when element.Name == Terms.subject => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsSubject),
        _ when element.Name == Terms.tableOfContents => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsTableOfContents),
        _ when element.Name == Terms.temporal => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsTemporal),
        _ when element.Name == Terms.title => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsTitle),
        _ when element.Name == Terms.type => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsType),
        _ when element.Name == Terms.valid => new DublinCore(element.Name.LocalName, element.Value, DublinCoreType.DcTermsValid),
        _ => null,
    };
}
