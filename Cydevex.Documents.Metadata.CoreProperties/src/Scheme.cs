/*
 * Holds the namespace and qualified element names that CoreProperty.Create matches elements
 * against.
 */
namespace Cydevex.Documents.Metadata.CoreProperties;

using System.Xml.Linq;

internal static class Scheme
{
    public static readonly XNamespace cp = XNamespace.Get("http://schemas.openxmlformats.org/package/2006/metadata/core-properties");
    /// <summary>
    /// nameof makes each local name equal its field name. XName comparison is case-sensitive, so an
    /// element named Category would not match category.
    /// </summary>
    public static readonly XName category = cp.GetName(nameof(category));
    public static readonly XName contentStatus = cp.GetName(nameof(contentStatus));
    public static readonly XName keywords = cp.GetName(nameof(keywords));
    public static readonly XName lastModifiedBy = cp.GetName(nameof(lastModifiedBy));
    public static readonly XName lastPrinted = cp.GetName(nameof(lastPrinted));
    public static readonly XName revision = cp.GetName(nameof(revision));
    public static readonly XName version = cp.GetName(nameof(version));
}
