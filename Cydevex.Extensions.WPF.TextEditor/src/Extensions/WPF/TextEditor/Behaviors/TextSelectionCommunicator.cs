/*
 * An event source that any holder can use to ask subscribed views to reset their selection.
 */
namespace Cydevex.Extensions.WPF.TextEditor.Behaviors;

public sealed class TextSelectionCommunicator
{
	public event EventHandler? ResetSelection;

	private void OnResetSelection()
	{
		ResetSelection?.Invoke(this, EventArgs.Empty);
	}

	public void RequestResetSelection()
	{
		OnResetSelection();
	}
}
