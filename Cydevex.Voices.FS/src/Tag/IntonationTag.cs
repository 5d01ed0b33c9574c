/*
 * Recognizes intonation tags written as <抑揚N> with N from 0 to 3 and turns each match into a token
 * carrying N as an int. The constructor compiles Pattern into _regex and builds the four
 * selectable values, adding that property to _d for disposal with the tag. FindAll scans a segment
 * with _regex and sends every match through ToToken, which calls Parse to read the digit. GetInput
 * and the value formatters emit text the pattern matches, so inserted tags round-trip through
 * FindAll.
 */
using Cydevex.Extensions.Reactive;
using Cydevex.Extensions.Text;
using Cydevex.Extensions.Text.Tags;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.SourceGenerators.Disposable;
using System.Reactive.Disposables;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Primitives;

namespace Cydevex.Voices.FS.Tag;

[Disposable("_d")]
public sealed partial class IntonationTag : ITag
{
   public string Summary { get; } = "抑揚指定 <抑揚0-3>";
   public string Description { get; } =
      """
      ナレーション音声の抑揚を設定するタグです。
      0～3の4段階で設定を行うことができます。
      数値が大きいほど抑揚の大きい声になります。
      """;

   /// <summary>
   /// A single digit from 0 to 3 is required, so Parse sees only valid levels when reached through
   /// FindAll.
   /// </summary>
   public string Pattern { get; } = @"<抑揚[0-3]{1}>";

   public string Group { get; } = Voice.FsVoice.Engine;

   public IReadOnlyReactiveProperty<bool> NotAllowInput { get; } = AlwaysFalseReactiveProperty.Instance;

   public int GuiPriority { get; } = 7;

   private readonly Regex _regex;

   /// <summary>
   /// Disposed through the Disposable attribute on the class, and excluded from data-contract
   /// serialization.
   /// </summary>
   [IgnoreDataMember]
   private readonly CompositeDisposable _d = new();

   public IntonationTag()
   {
      _regex = new(this.Pattern, RegexOptions.Compiled);
      this.Values = new ReactivePropertySlim<IReadOnlyList<TagValue>>(

               Enumerable.Range(0, 4)
                     .Select(x => TagValue.Create(x, f => $"<抑揚{f}>"))
                     .ToArray()
                  , ReactivePropertyMode.Default)
            .AddTo(this._d);
   }


   public IReadOnlyReactiveProperty<IReadOnlyList<TagValue>> Values { get; }

   public bool GuiGrouping { get; } = false;

   public Cydevex.Extensions.Text.Tokens.IToken ToToken(StringSegment arg)
   {
      var v = Parse(arg);
      return new Token(arg, this, v);
   }


   public IEnumerable<Extensions.Text.Tokens.IToken> FindAll(StringSegment segment)
   {
      return segment.Matches(_regex).Select(this.ToToken);
   }

   public string GetInput(TagValue value)
   {
      return "<抑揚" + value.Value + ">";
   }

   public int Parse(StringSegment segment)
   {
      // "<抑揚" is 3 characters and ">" is 1. For "<抑揚2>" the remaining "2" is parsed to 2. Text
      // outside the pattern makes int.Parse throw.
      var pos = segment.MoveStartPosition("<抑揚".Length);
      var length = pos.MoveEndPosition(">".Length * -1);

      var trimmed = length.Trim();

      return int.Parse(trimmed.ToString());
   }

   public class Token : TagToken<IntonationTag, int>
   {
      public Token(StringSegment stringSegment, IntonationTag tag, int value)
            : base(stringSegment, tag, value)
      {
      }
   }
}
