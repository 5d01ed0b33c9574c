namespace Cydevex.Extensions.WPF.TextEditor.Behaviors
{
    /// <summary>
    /// Implemented by a component that reacts to AvalonEdit caret changes.
    /// </summary>
    public interface ICaretEventHandler
    {
        /// <summary>
        /// Called by the Behavior when caret information changes
        /// </summary>
        void OnCaretChanged(ICSharpCode.AvalonEdit.Editing.Caret caret);
    }
}
