/*
 * Declares a single routed Insert command, owned by TextEditorCommands, for input bindings to
 * raise.
 */
using System.Windows.Input;

namespace Cydevex.Extensions.WPF.TextEditor.Input;

public static class TextEditorCommands
{
    public static RoutedCommand Insert { get; } = new("Insert", typeof(TextEditorCommands));
}
