/*
 * Enumerates the Dublin Core properties that DublinCore.Create maps, with one member per dc
 * element and one per dcterms term. Japanese display labels are attached through DataAnnotations
 * to the dc members and to DcTermsCreated only.
 */
using System.ComponentModel.DataAnnotations;

namespace Cydevex.Documents.Metadata.DC;

/// <summary>
/// Members take implicit values from 0 in declaration order, so DcContributor is 0 and DcType is
/// 14. Inserting or reordering members shifts every later value, which changes any numeric form
/// already stored.
/// </summary>
public enum DublinCoreType
{
    // <dc:contributor>
    [Display(Name = "貢献者")]
    DcContributor,
    // <dc:coverage>
    [Display(Name = "範囲")]
    DcCoverage,
    // <dc:creator>
    [Display(Name = "作者")]
    DcCreator,
    // <dc:date>
    [Display(Name = "発行日")]
    DcDate,
    // <dc:description>
    [Display(Name = "説明")]
    DcDescription,
    // <dc:format>
    [Display(Name = "フォーマット")]
    DcFormat,
    // <dc:identifier>
    [Display(Name = "組織ID")]
    DcIdentifier,
    // <dc:language>
    [Display(Name = "言語")]
    DcLanguage,
    // <dc:publisher>
    [Display(Name = "発行者")]
    DcPublisher,
    // <dc:relation>
    [Display(Name = "関連")]
    DcRelation,
    // <dc:rights>
    [Display(Name = "権利")]
    DcRights,
    // <dc:source>
    [Display(Name = "ソース")]
    DcSource,
    // <dc:subject>
    [Display(Name = "キーワード")]
    DcSubject,
    // <dc:title>
    [Display(Name = "題名")]
    DcTitle,
    // <dc:type>
    [Display(Name = "タイプ")]
    DcType,
    /// <summary>
    /// First dcterms member, value 15. From here on only DcTermsCreated carries a Display
    /// attribute, so reading a display name for any other dcterms member finds none.
    /// </summary>
    DcTermsAbstract,
    DcTermsAccessRights,
    DcTermsAccrualMethod,
    DcTermsAccrualPeriodicity,
    DcTermsAccrualPolicy,
    DcTermsAlternative,
    DcTermsAudience,
    DcTermsAvailable,
    DcTermsBibliographicCitation,
    DcTermsConformsTo,
    DcTermsContributor,
    DcTermsCoverage,
    [Display(Name = "作成日")]
    DcTermsCreated,
    DcTermsCreator,
    DcTermsDate,
    DcTermsDateAccepted,
    DcTermsDateCopyrighted,
    DcTermsDateSubmitted,
    DcTermsDescription,
    DcTermsEducationLevel,
    DcTermsExtent,
    DcTermsFormat,
    DcTermsHasFormat,
    DcTermsHasPart,
    DcTermsHasVersion,
    DcTermsIdentifier,
    DcTermsInstructionalMethod,
    DcTermsIsFormatOf,
    DcTermsIsPartOf,
    DcTermsIsReferencedBy,
    DcTermsIsReplacedBy,
    DcTermsIsRequiredBy,
    DcTermsIsVersionOf,
    DcTermsIssued,
    DcTermsLanguage,
    DcTermsLicense,
    DcTermsMediator,
    DcTermsMedium,
    DcTermsModified,
    DcTermsProvenance,
    DcTermsPublisher,
    DcTermsReferences,
    DcTermsRelation,
    DcTermsReplaces,
    DcTermsRequires,
    DcTermsRights,
    DcTermsRightsHolder,
    DcTermsSource,
    DcTermsSpatial,
    DcTermsSubject,
    DcTermsTableOfContents,
    DcTermsTemporal,
    DcTermsTitle,
    DcTermsType,
    /// <summary>
    /// Last member, value 69: 15 dc members plus 55 dcterms members, counted from 0.
    /// </summary>
    DcTermsValid,
}
