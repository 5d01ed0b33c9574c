/*
 * Lists the seven kinds CoreProperty.Create can produce, each with a Japanese display label.
 */
namespace Cydevex.Documents.Metadata.CoreProperties;

using System.ComponentModel.DataAnnotations;

/// <summary>
/// The explicit values 0–6 keep each member's number fixed if members are reordered.
/// </summary>
public enum CorePropertyType
{
    [Display(Name = "カテゴリー")]
    CorePropertyCategory = 0,

    [Display(Name = "ステータス")]
    CorePropertyContentStatus = 1,

    [Display(Name = "キーワード")]
    CorePropertyKeywords = 2,

    [Display(Name = "最終更新者")]
    CorePropertyLastModifiedBy = 3,

    [Display(Name = "最終印刷日時")]
    CorePropertyLastPrinted = 4,

    [Display(Name = "リビジョン")]
    CorePropertyRevision = 5,

    [Display(Name = "バージョン")]
    CorePropertyVersion = 6,
}
