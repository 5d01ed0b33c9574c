/*
 * Recognizes female pitch tags written as <女声N> with N from 1 to 5 and turns each match into a
 * token carrying N as an int. The constructor compiles Pattern into _regex and builds the five
 * selectable values, registering that property in _d so it is released with the tag. FindAll runs
 * _regex over a segment and maps every match through ToToken, which relies on Parse to pull the
 * digit out. GetInput and the value formatters build the same text the pattern accepts, so
 * inserted tags are found again by FindAll.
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
public sealed partial class FemalePitchTag : ITag
{
   public string Summary { get; } = "ピッチ指定 <女声1-5>";
   public string Description { get; } =
      """
      女声ナレーション音声の高さを設定するタグです。
      1～5の5段階で設定を行うことができます。
      数値が大きいほど高い声になります。
      """;

   /// <summary>
   /// [1-5]{1} admits exactly one digit in range, so segments that reach Parse through FindAll
   /// always hold a single valid level.
   /// </summary>
   public string Pattern { get; } = @"<女声[1-5]{1}>";

   /// <summary>
   /// Uses the FsVoice engine name, which ties this tag to that engine.
   /// </summary>
   public string Group { get; } = Voice.FsVoice.Engine;

   public IReadOnlyReactiveProperty<bool> NotAllowInput { get; } = AlwaysFalseReactiveProperty.Instance;

   public int GuiPriority { get; } = 2;

   private readonly Regex _regex;

   /// <summary>
   /// Named in the Disposable attribute on the class, and [IgnoreDataMember] keeps it out of
   /// data-contract serialization.
   /// </summary>
   [IgnoreDataMember]
   private readonly CompositeDisposable _d = new();

   public FemalePitchTag()
   {
      _regex = new(this.Pattern, RegexOptions.Compiled);
      this.Values = new ReactivePropertySlim<IReadOnlyList<TagValue>>(

               Enumerable.Range(1, 5)
                     .Select(x => TagValue.Create(x, f => $"<女声{f}>"))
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
      return "<女声" + value.Value + ">";
   }

   public int Parse(StringSegment segment)
   {
      // The offsets are the prefix length, 3 characters, and minus the suffix length, 1. For
      // "<女声3>" the text left between them is "3", and int.Parse turns that into 3. On text
      // outside the pattern, int.Parse throws.
      var pos = segment.MoveStartPosition("<女声".Length);
      var length = pos.MoveEndPosition(">".Length * -1);

      var trimmed = length.Trim();

      return int.Parse(trimmed.ToString());
   }

   public class Token : TagToken<FemalePitchTag, int>
   {
      public Token(StringSegment stringSegment, FemalePitchTag tag, int value)
            : base(stringSegment, tag, value)
      {
      }
   }
}
