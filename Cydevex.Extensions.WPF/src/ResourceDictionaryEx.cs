using System;
using System.Windows;

namespace Cydevex.Extensions.WPF;

/// <summary>
/// Surface(UWP)やIDE上におけるデザイナーの破綻を回避したResourceDictionary
/// </summary>
public class ResourceDictionaryEx : ResourceDictionary
{
    /// <summary>
    /// アプリケーション( <see cref="Application.Resources" />)の <see cref="ResourceDictionary.MergedDictionaries" /> に
    /// 所属しているかを取得または設定します。
    /// </summary>
    public bool IsApplicationResource { get; set; } = false;

    /// <summary>
    /// 一意のリソースの場所を指定します。
    /// </summary>
    public new Uri Source
    {
        // Returns null when the setter dropped the value.
        get
        {
            return base.Source;
        }
        set
        {
            // In the designer the dictionary always loads so previews render.
            if (DesignMode.IsInDesignMode())
            {
                base.Source = value;
            }
            else
            {
                // At runtime a Source is applied only when IsApplicationResource is true;
                // otherwise the assignment is silently dropped.
                if (this.IsApplicationResource == true)
                {
                    base.Source = value;
                }
            }
        }
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ResourceDictionaryEx()
    {
    }
}
