/*
 * Wraps the single region of a SMIL layout element. Depending on the layout's type attribute, the
 * region is either a parsed SmilRegion or a SmilRegionCss built from the element's text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AngleSharp.Dom;
using System.Runtime.CompilerServices;

namespace Cydevex.Documents.SMIL;

public sealed record SmilLayout
{
    private IRegion _region;

    private new Type EqualityContract
        => typeof(SmilLayout);

    public IRegion Region
    {
        get { return this._region; }
        set { this._region = value; }
    }

    /// <summary>
    /// The comparison is ordinal and exact, so a type written in another case, or one carrying
    /// parameters, is not treated as CSS.
    /// </summary>
    public static bool IsCss(IElement layout)
        => layout.GetAttribute("type") == "text/css";

    public static SmilLayout Parse(IElement layout, SmilCompatibility compatibility)
    {
        SmilLayout obj = new SmilLayout();
        // The non-CSS branch needs exactly one region element among the layout's descendants;
        // Single throws when there are none or several.
        obj.Region = !IsCss(layout) ? SmilRegion.Parse(layout.GetElementsByTagName("region").Single(), compatibility) : new SmilRegionCss(layout.TextContent);
        return obj;
    }

    public override string ToString()
    {
        var builder = new StringBuilder();
        builder.Append("SmilLayout");
        builder.Append(" { ");
        if (PrintMembers(builder))
        {
            builder.Append(' ');
        }
        builder.Append('}');
        return builder.ToString();
    }

    private bool PrintMembers(StringBuilder builder)
    {
        RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append("Region = ");
        builder.Append((object?)this.Region);
        return true;
    }

    public override int GetHashCode()
    {
        return EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<IRegion>.Default.GetHashCode(_region);
    }

    public bool Equals(SmilLayout? other)
    {
        // Regions compare through EqualityComparer<IRegion>.Default, so equality depends on the
        // Equals of the concrete region type.
        return ReferenceEquals(this, other) || ((other != null) && (EqualityContract == other.EqualityContract) && EqualityComparer<IRegion>.Default.Equals(_region, other._region));
    }

    private SmilLayout(SmilLayout original)
    {
        _region = original._region;
    }

    public SmilLayout()
    {
    }
}
