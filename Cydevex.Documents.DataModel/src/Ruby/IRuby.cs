namespace Cydevex.Documents.DataModel.Ruby
{
    /// <summary>
    /// ルビを表します。
    /// </summary>
    public interface IRuby
    {
        /// <summary>
        /// ルビの対象となる文字列。
        /// </summary>
        string RubyBase { get; }

        /// <summary>
        /// ルビの内容。
        /// </summary>
        string RubyContent { get; }
    }
}
