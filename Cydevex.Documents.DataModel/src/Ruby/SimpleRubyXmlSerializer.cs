/*
 * Converts ruby annotations to and from XML of the form rubies/ruby/(rubybase, rubycontent), and
 * reads them back as SimpleRuby.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Cydevex.Documents.DataModel.Ruby;

public static class SimpleRubyXmlSerializer
{
    public const string Rubies = "rubies";
    public const string Ruby = "ruby";
    public const string Rubybase = "rubybase";
    public const string Rubycontent = "rubycontent";

    public static XDocument Serialize(
        IEnumerable<IRuby> rubies)
    {
        var document = new XDocument();
        var rubiesElement = new XElement(Rubies);
        document.Add(rubiesElement);

        foreach (var item in rubies)
        {
            // Pairs are written unfiltered, but Deserialize drops any with an empty base or
            // content, so such entries do not survive a round trip.
            rubiesElement.Add(
                new XElement(
                    Ruby,
                    new[]
                    {
                        new XElement(Rubybase, item.RubyBase),
                        new XElement(Rubycontent, item.RubyContent),
                    }));
        }

        return document;
    }

    /// <summary>
    /// Lazily yields rubies from the root's ruby children without checking the root's name, and a
    /// document with no root yields nothing.
    /// </summary>
    public static IEnumerable<IRuby> Deserialize(
        XDocument document)
    {
        var root = document.Root;
        if (root == null)
        {
            yield break;
        }

        foreach (var rubyElement in root.Elements(Ruby))
        {
            var rubybase = rubyElement.Element(Rubybase);
            // Both parts must be present and non-empty, so a ruby with base text but an empty
            // rubycontent element is skipped.
            if (rubybase == null || rubybase.Value.Length <= 0)
            {
                continue;
            }

            var rubycontent = rubyElement.Element(Rubycontent);
            if (rubycontent == null || rubycontent.Value.Length <= 0)
            {
                continue;
            }

            yield return new SimpleRuby(rubybase.Value, rubycontent.Value);
        }
    }
}
