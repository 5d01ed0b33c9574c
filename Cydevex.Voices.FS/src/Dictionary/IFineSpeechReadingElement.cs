/*
 * Text of one reading element, observable through property change notifications.
 */
using System.ComponentModel;

namespace Cydevex.Voices.FS.Dictionary;

/// <summary>
/// 読みの一要素（文字または区切り）
/// </summary>
public interface IFineSpeechReadingElement : INotifyPropertyChanged
{
    string Text { get; }
}
