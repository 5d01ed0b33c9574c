/*
 * Stores and reads conversion metadata on AngleSharp elements as string attributes named
 * data-jdx4-*, one getter and setter pair per value, so that later steps can recover the metadata
 * from the DOM. The Find overloads walk from an element up through its HTML ancestors to the
 * nearest element with a given tag or role. Getters fall back to null, 0 or int.MaxValue when an
 * attribute is missing or does not parse.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using AngleSharp.Css.Dom;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using Cydevex.Documents.Docx.HtmlConversion;
using Cydevex.Extensions;

namespace Cydevex.Documents.Docx.Extensions;

public static class AngleSharpExtension
{
    /// <summary>
    /// Returns the element itself when its tag matches; otherwise returns the first matching HTML
    /// ancestor found through Error.Safe, nearest first.
    /// </summary>
    public static IElement Find(this IElement e, string localName)
    {
        if (e.LocalName == localName)
            return e;

        return Error.Safe(() =>
            e.GetAncestors().OfType<IHtmlElement>().First(x => x.LocalName == localName)).Value!;
    }

    public static IElement Find(this IElement e, ElementRole role)
    {
        // Same search as the tag overload, but matches the parsed data-jdx4-role attribute, so
        // elements without a role never match.
        if (GetRole(e) == role)
            return e;

        return Error.Safe(() =>
            e.GetAncestors().OfType<IHtmlElement>().First(x => GetRole(x) == role)).Value!;
    }

    /// <summary>
    /// Only p and h1 to h6 count, compared case-sensitively against LocalName.
    /// </summary>
    public static bool IsParagraphTag(this IElement e) => 
        e.LocalName == AngleSharp.Dom.TagNames.P
            || e.LocalName == AngleSharp.Dom.TagNames.H1
            || e.LocalName == AngleSharp.Dom.TagNames.H2
            || e.LocalName == AngleSharp.Dom.TagNames.H3
            || e.LocalName == AngleSharp.Dom.TagNames.H4
            || e.LocalName == AngleSharp.Dom.TagNames.H5
            || e.LocalName == AngleSharp.Dom.TagNames.H6;

    public static IElement? FindLastBorderChild(this IElement parent)
    {
        // Looks only at direct children, not deeper descendants, and yields null when no child has
        // the ParagraphBorder role.
        return parent.Children.LastOrDefault(x => x.GetRole() == ElementRole.ParagraphBorder);
    }

    public static ElementRole? GetRole(this IElement e)
    {
        // Parses case-insensitively; a missing or unparsable attribute gives null.
        return Enum.TryParse<ElementRole>(e.GetAttribute("data-jdx4-role"), true, out var role)
            ? role
            : null;
    }

    public static void SetRole(this IElement e, ElementRole elementRole)
        => e.SetAttribute("data-jdx4-role", elementRole.ToString());

    public static XName? GetConvertFrom(this IElement e)
    {
        // Blank values count as absent; XName.Get accepts the {namespace}local form that
        // XName.ToString writes in SetConvertFrom, so names round-trip.
        var convertFrom = e.GetAttribute("data-jdx4-convertfrom-name");
        if (string.IsNullOrWhiteSpace(convertFrom))
            return null;
        return XName.Get(convertFrom);
    }

    public static void SetConvertFrom(this IElement e, XName name)
        => e.SetAttribute("data-jdx4-convertfrom-name", name.ToString());

    public static int? GetConvertFromHash(this IElement e)
    {
        return int.TryParse(e.GetAttribute("data-jdx4-convertfrom-hash"), out var v)
            ? v
            : null;
    }

    public static void SetConvertFromHash(this IElement e, int elementHash)
    {
        e.SetAttribute("data-jdx4-convertfrom-hash", elementHash.ToString());
    }


    public static int? GetBorder(this IElement e)
    {
        return int.TryParse(e.GetAttribute("data-jdx4-border"), out var v)
            ? v
            : null;
    }

    public static void SetBorder(this IElement e, int borderHash)
    {
        e.SetAttribute("data-jdx4-border", borderHash.ToString());
    }

    public static double GetLeft(this IElement e)
    {
        // Missing or unparsable values give 0; parsing uses the current culture, as does the
        // formatting in SetLeft.
        return e.GetAttribute("data-jdx4-left") is { } v
               && double.TryParse(v, out var result)
            ? result
            : 0;
    }

    public static void SetLeft(this IElement e, double left)
    {
        // Two decimals are always written, e.g. 3.5 becomes "3.50".
        e.SetAttribute("data-jdx4-left", left.ToString("0.00"));
    }

    public static int GetNumberingLevel(this IElement e)
    {
        return e.GetAttribute("data-jdx4-numbering-level") is { } v
               && int.TryParse(v, out var result)
            ? result
            : 0;
    }

    public static void SetNumberingLevel(this IElement e, int hash)
    {
        e.SetAttribute("data-jdx4-numbering-level", hash.ToString());
    }

    public static int GetNumberingIndex(this IElement e)
    {
        // A missing or unparsable index gives int.MaxValue, unlike the level getter, which gives
        // 0.
        return e.GetAttribute("data-jdx4-numbering-index") is { } v
               && int.TryParse(v, out var result)
            ? result
            : int.MaxValue;
    }
    public static void SetNumberingIndex(this IElement e, int index)
    {
        e.SetAttribute("data-jdx4-numbering-index", index.ToString());
    }
}
