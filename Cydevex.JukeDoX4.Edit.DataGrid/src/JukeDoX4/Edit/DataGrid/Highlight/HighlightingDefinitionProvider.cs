/*
 * Builds an AvalonEdit highlighting definition that colours text matching the registered tag
 * patterns, and rebuilds it when the data grid edit setting changes. Each emitted setting is
 * mapped to its tag colour and then to a new definition, which is exposed through a read-only
 * reactive property; disposing the provider ends that subscription.
 */
using ICSharpCode.AvalonEdit.Highlighting;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Options;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.WPF.TextEditor.Highlight;
using Cydevex.JukeDoX4.Edit.DataGrid.Setting;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text.RegularExpressions;
using System.Windows.Media;
using Microsoft.Extensions.Options;

namespace Cydevex.JukeDoX4.Edit.DataGrid.Highlight;
public sealed class HighlightingDefinitionProvider : IDisposable
{
    private readonly CompositeDisposable _d = [];
    public HighlightingDefinitionProvider(IOptionsMonitor<DataGridEditSetting> settingOwner,ITagRegistry tagRegistry)
    {
        // The tag list is read again for each emitted colour, so tags registered later appear only
        // after the next setting emission.
        HighlightingDefinition = settingOwner.ObserveCurrentAndChange()
                                             .Select(x => x.TagColor)
                                             .Select(x => ResultSelector(tagRegistry.Tags, x))
                                             .ToReadOnlyReactivePropertySlim<IHighlightingDefinition>(new HighlightingDefinition("JukeDoX4TagHighlight"))
                                             .AddTo(_d);
    }

    public IReadOnlyReactiveProperty<IHighlightingDefinition> HighlightingDefinition { get; }

    public void Dispose() => _d.Dispose();

    private IHighlightingDefinition ResultSelector(IReadOnlyList<ITag> tags,Color color)
    {
        var highlightColor = new HighlightingColor
        {
            Name = "Tag"
            , Foreground = new SimpleHighlightingBrush(color)
        };
        var highlightColors = new List<HighlightingColor> { highlightColor };
        var highlightRuleSet = new HighlightingRuleSet { Name = "Main" };
        // All rules share the single "Tag" colour; an empty tag list yields no rules.
        foreach (var tag in tags)
        {
            // A pattern that is not a valid regular expression makes the Regex constructor throw
            // ArgumentException.
            highlightRuleSet.Rules.Add(new HighlightingRule { Regex = new Regex(tag.Pattern), Color = highlightColor });
        }
        return new HighlightingDefinition("JukeDoX4TagHighlight", highlightRuleSet, highlightColors);
    }
}
