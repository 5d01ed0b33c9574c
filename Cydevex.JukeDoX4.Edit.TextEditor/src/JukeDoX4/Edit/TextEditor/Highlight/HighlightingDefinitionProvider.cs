/*
 * Builds an AvalonEdit highlighting definition that colours every registered input tag pattern in
 * the configured tag colour. It republishes a new definition through a read-only reactive property
 * each time the settings stream emits. The subscription is held in the CompositeDisposable, so
 * Dispose ends the updates.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text.RegularExpressions;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Highlighting;
using Microsoft.Extensions.Options;

using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Options;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.WPF.TextEditor.Highlight;
using Cydevex.JukeDoX4.Edit.TextEditor.Setting;

namespace Cydevex.JukeDoX4.Edit.TextEditor.Highlight;

/// <summary>
/// タグハイライトの設定を行うプロバイダー
/// </summary>
public sealed class HighlightingDefinitionProvider : IDisposable
{
    /// <summary>
    /// <see cref="IDisposableExtensions.AddTo{T}(T,ICollection{IDisposable})"/> で使用します
    /// </summary>
    private readonly CompositeDisposable _d = new ();

    /// <summary>
    /// コンストラクター
    /// </summary>
    /// <param name="settingOwner">テキスト編集の設定オーナー</param>
    /// <param name="tagRegistry">文字列を代替する入力タグを管理するレジストリ</param>
    public HighlightingDefinitionProvider(IOptionsMonitor<TextEditSetting> settingOwner,
        ITagRegistry tagRegistry)
    {
        // The empty definition is the value until the first emission. The tag list is read again
        // at each emission, so the rules are rebuilt only when the settings emit, not when the
        // registry alone changes.
        HighlightingDefinition
            = settingOwner.ObserveCurrentAndChange()
                .Select(x => x.TagColor)
                .Select(x => ResultSelector(tagRegistry.Tags, x))
                .ToReadOnlyReactivePropertySlim<IHighlightingDefinition>(new HighlightingDefinition("JukeDoX4TagHighlight"))
                .AddTo(_d);
    }

    /// <summary>
    /// ハイライトを定義する定義書
    /// </summary>
    public IReadOnlyReactiveProperty<IHighlightingDefinition> HighlightingDefinition { get; }

    /// <inheritdoc />
    public void Dispose() => _d.Dispose();

    /// <summary>
    /// 入力タグと強調色からハイライトの定義書を作成します
    /// </summary>
    /// <param name="tags">システム中に定義した入力タグの値</param>
    /// <param name="color">入力タグの強調色</param>
    /// <returns>ハイライトを定義する定義書</returns>
    private IHighlightingDefinition ResultSelector(IReadOnlyList<ITag> tags, Color color)
    {
        // This one HighlightingColor is shared by every rule, and it is also the only named colour
        // handed to the definition.
        var d = new HighlightingColor {
            Name = "Tag",
            Foreground = new SimpleHighlightingBrush(color)
        };
        List<HighlightingColor> menuColors = [d];

        var ruleSet = new HighlightingRuleSet { Name = "Main" };
        // Each tag pattern becomes one rule. With no tags the rule set is empty and nothing is
        // coloured, and an invalid pattern makes the Regex constructor throw.
        foreach (var s in tags)
        {
            ruleSet.Rules.Add(new HighlightingRule {
                Regex = new Regex(s.Pattern),
                Color = d
            });
        }

        // The name is the same as the initial empty definition's, so consumers see one name from
        // the start.
        HighlightingDefinition definition = new("JukeDoX4TagHighlight", ruleSet, menuColors);

        return definition;
    }
}
