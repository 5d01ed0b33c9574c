using System;

namespace Cydevex.Extensions.Text.Tags
{
    /// <summary>
    /// Record equality compares all four members, including Group.
    /// </summary>
    public sealed record TagValue(
          string? Name
        , string? Value
        , string? Input
        , object? Group)
    {
        /// <summary>
        /// <see cref="TagValue"/>のインスタンスを生成します
        /// </summary>
        /// <param name="name">タグの名前</param>
        /// <param name="value">タグの値</param>
        /// <param name="input">入力ソース</param>
        public TagValue(string name, string value, string input) : this(name, value, input, default) { }
        /// <summary>
        /// <see cref="TagValue"/>のインスタンスを生成します
        /// </summary>
        /// <param name="x">タグの値</param>
        /// <param name="input">入力ソース</param>
        public TagValue(string x, string input) : this(x, x, input, default) { }

        /// <summary>
        /// Name and Value both take the value's text and Group stays null; a null reference-type
        /// value throws before input is called.
        /// </summary>
        public static TagValue Create<T>(T value, Func<T, string> input) => new TagValue(value.ToString(), value.ToString(), input(value), default);
    }
}
