using System;
using System.Windows;
using ICSharpCode.AvalonEdit;
using Cydevex.Extensions.Text.Tags;
namespace Cydevex.JukeDoX4.Edit.TextEditor.Editor;
/// <summary>
/// タグ入力を補足して表示する <see cref="ICSharpCode.AvalonEdit.TextEditor" /> のハンドラー
/// </summary>

public static class TagInputHandler
{
    /// <summary>
    /// <see cref="DependencyObject"/> へのプロパティ登録
    /// </summary>
    public static readonly DependencyProperty TagInputSubscriberProperty
        = DependencyProperty.RegisterAttached("TagInputSubscriber", typeof(ITagInputSubscriber), typeof(TagInputHandler),
            new PropertyMetadata(null, PropertyChangedCallback)
        );

    private static readonly DependencyProperty TagInputEventHandlerProperty
        = DependencyProperty.RegisterAttached("TagInputEventHandler", typeof(EventHandler<TagInputEventArgs>), typeof(TagInputHandler),
            new PropertyMetadata(null)
        );

    /// <summary>
    /// <see cref="TagInputSubscriberProperty" /> に値を格納します。
    /// </summary>
    /// <param name="element">動的プロバティ取り扱う対象</param>
    /// <param name="value">格納する値</param>
    public static void SetTagInputSubscriber(DependencyObject element, ITagInputSubscriber value)
        => element.SetValue(TagInputSubscriberProperty, value);

    /// <summary>
    /// <see cref="TagInputSubscriberProperty" /> から値を格納します。
    /// </summary>
    /// <param name="element">動的プロバティ取り扱う対象</param>
    public static ITagInputSubscriber GetTagInputSubscriber(DependencyObject element)
        => (ITagInputSubscriber)element.GetValue(TagInputSubscriberProperty);

    /// <summary>
    /// 変更時にハンドラーにイベントを追加します。
    /// </summary>
    /// <param name="d">プロパティが変更された対象</param>
    /// <param name="e">プロパティ変更のイベント引数</param>
    private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // The attached property does anything only on an AvalonEdit TextEditor; on other elements
        // it is ignored.
        if (d is not ICSharpCode.AvalonEdit.TextEditor editor)
            return;

        // Assigning SelectedText replaces the selection, or inserts at the caret when nothing is
        // selected. The handler is kept on the editor so it is removed from the previous subscriber.
        if (e.OldValue is ITagInputSubscriber oldObservable && editor.GetValue(TagInputEventHandlerProperty) is EventHandler<TagInputEventArgs> oldHandler)
            oldObservable.TagInput -= oldHandler;
        if (e.NewValue is ITagInputSubscriber observable)
        {
            EventHandler<TagInputEventArgs> handler = (_, args) => editor.SelectedText = args.TagValue.Input;
            editor.SetValue(TagInputEventHandlerProperty, handler);
            observable.TagInput += handler;
        }
    }
}
