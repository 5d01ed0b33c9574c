/*
 * Builds the HTML sent to Azure Translator from plain text. The constructor compiles one
 * alternation regex from every registered tag pattern. ToHtmlAzureTranslationSource splits the
 * text with that regex and keeps each matched tag as an empty embed element that holds the
 * original text in its tag attribute. The remaining text is checked against the cached dictionary
 * entries for the language pair: hits are wrapped in mstrans:dictionary elements, and newlines
 * become br elements. The result is a minified div whose pre white-space keeps spacing as it is.
 */
#region

using AngleSharp;
using AngleSharp.Dom;
using AngleSharp.Html;
using AngleSharp.Html.Dom;
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Options;
using Cydevex.Extensions.Text;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.Text.TextFinders;
using Cydevex.Extensions.Text.Tokenizers;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.Translators.Azure.Dictionary;
using Cydevex.Translators.Azure.Settings;
using Cydevex.Translators.Dictionary;
using System.Reactive.Disposables;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

#endregion

namespace Cydevex.Translators.Azure.Translation;

[Disposable("_d")]
public sealed partial class TranslationTextProcessor : IDisposable
{
    #region Fields

    [IgnoreDataMember] private readonly CompositeDisposable _d = [];
    private readonly AzureTranslationDataStoreCache _dataStoreCache;
    private readonly IOptionsOwner<AzureTranslatorSetting> _jdx4SettingOwner;

    #endregion

    #region Constructors

    public TranslationTextProcessor(
        ITagRegistry tagRegistry,
        IOptionsOwner<AzureTranslatorSetting> jdx4SettingOwner,
        AzureTranslationDataStoreCache dataStoreCache)
    {
        _jdx4SettingOwner = jdx4SettingOwner;
        _dataStoreCache = dataStoreCache;

        // The tag list is read once here, so tags registered after construction do not affect this
        // instance.
        TagRegex = ToRegex(tagRegistry.Tags);
        return;

        static Regex ToRegex(IReadOnlyList<ITag> tags)
        {
            const RegexOptions option = RegexOptions.Compiled | RegexOptions.Singleline;
            // Each pattern is wrapped in a non-capturing group so that alternation separates whole
            // tags. For example, a+ and b|c give (?:a+)|(?:b|c). Singleline lets . match newlines
            // inside a tag.
            return new Regex(string.Join("|", tags.Select(x => $"(?:{x.Pattern})")), option);
        }
    }

    #endregion

    #region Properties

    private Regex TagRegex { get; }

    #endregion

    #region Instance members

    public string ToHtmlAzureTranslationSource(
        string text,
        LanguageTag translateTo,
        LanguageTag translateFrom,
        CancellationToken cancellationToken)
    {
        // Settings are read once per call, so a change made during a call applies only from the
        // next call.
        var setting = _jdx4SettingOwner.CurrentValue;
        var regex = TagRegex;
        var dictionaryEntries = _dataStoreCache.Entries(translateTo, translateFrom);
        // The document is created synchronously through .Result. It only serves as the factory for
        // the nodes appended to root.
        var doc = BrowsingContext.New().OpenNewAsync(default(string), cancellationToken).Result;
        var root = doc.CreateElement(TagNames.Div);
        root.SetAttribute("style", "white-space: pre;");

        foreach (var token in text.TokenizeRegex(regex))
        {
            var str = token.StringSegment;
            // Whitespace-only segments are dropped whether they matched or not. This includes line
            // breaks that stand alone between two tags.
            if (str.Value.IsNullOrWhiteSpace())
            {
                continue;
            }

            if (token.Matched)
            {
                root.AppendChild(ToEmbed(doc, token.StringSegment.Value));
                continue;
            }

            // With no dictionary entries for this language pair, the segment goes straight to text
            // and br nodes.
            if (dictionaryEntries.IsEmpty())
            {
                foreach (var child in ToNormalSpan(doc, token.StringSegment.Value))
                {
                    root.AppendChild(child);
                }

                continue;
            }

            str = token.StringSegment;
            // Splits the segment wherever an entry's TranslateFrom text occurs, using
            // invariant-culture comparison. A matched token carries its entry as Pattern.
            foreach (var dynamicDictionaryToken in str.Tokenize<
                         AzureTranslationEntry>(dictionaryEntries,
                         entry => entry.TranslateFrom,
                         StringComparison.InvariantCulture))
            {
                if (dynamicDictionaryToken.Matched)
                {
                    if (setting.EnableAzureDynamicDictionaryBugFix)
                    {
                        root.AppendChild(doc.CreateTextNode("\u200B"));
                    }

                    root.AppendChild(ToTranslate(doc, dynamicDictionaryToken.StringSegment.Value,
                        dynamicDictionaryToken.Pattern.TranslateTo));

                    continue;
                }

                // Text between dictionary hits still gets newline-to-br handling.
                foreach (var child in ToNormalSpan(doc, dynamicDictionaryToken.StringSegment.Value))
                {
                    root.AppendChild(child);
                }
            }
        }

        var html = root.ToHtml(new MinifyMarkupFormatter());

        return html;

        static IElement ToEmbed(IDocument doc, string str)
        {
            var element = doc.CreateElement(TagNames.Embed);
            // Newlines are normalized before they are stored, so TranslationResultParser restores
            // the normalized form rather than the original line endings.
            element.SetAttribute("tag", str.NormalizeNewLine());

            return element;
        }

        static IEnumerable<INode> ToNormalSpan(IDocument doc, string str)
        {
            // Each newline becomes a br, which TranslationResultParser turns back into CRLF. Empty
            // pieces between adjacent newlines produce no node.
            foreach (var token in TextFinders.NewLineFinder.Tokenize(str, false))
            {
                if (token.Matched)
                {
                    yield return doc.CreateElement<IHtmlBreakRowElement>();
                }
                else if (token.StringSegment.Value.IsNotNullOrEmpty())
                {
                    yield return doc.CreateTextNode(token.StringSegment.Value);
                }
            }
        }

        static IElement ToTranslate(IDocument doc, string translateFrom, string translateTo)
        {
            // The source term becomes the element text, and the forced translation goes in the
            // translation attribute.
            var element = doc.CreateElement("mstrans:dictionary");
            element.SetAttribute("translation", translateTo);
            element.TextContent = translateFrom;

            return element;
        }
    }

    #endregion
}
