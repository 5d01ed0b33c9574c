namespace Cydevex.Documents.DataModel.Metadata
{
    /// <summary>
    /// メタデータの可用性を表します。
    /// </summary>
    public enum MetadataAvailability
    {
        /// <summary>
        /// あってほしい。
        /// </summary>
        Mandatory,

        /// <summary>
        /// あってほしい（値が入っている場合）。
        /// </summary>
        MandatoryByValue,

        /// <summary>
        /// あったほうがいい。
        /// </summary>
        Recommended,

        /// <summary>
        /// あってもいいし、なくてもいい。
        /// </summary>
        Optional,

        /// <summary>
        /// どのドキュメントにあってもいい。
        /// </summary>
        Any,

        /// <summary>
        /// NCCドキュメントにある。
        /// </summary>
        Ncc,

        /// <summary>
        /// Master SMILドキュメントにある。
        /// </summary>
        MasterSmil,
    }
}
