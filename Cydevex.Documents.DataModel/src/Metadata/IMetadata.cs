namespace Cydevex.Documents.DataModel.Metadata
{
    /// <summary>
    /// メタデータを表します。
    /// </summary>
    public interface IMetadata
    {
        /// <summary>
        /// 名前。
        /// </summary>
        string Name { get; }

        /// <summary>
        /// 値。
        /// </summary>
        string Value { get; }
    }
}
