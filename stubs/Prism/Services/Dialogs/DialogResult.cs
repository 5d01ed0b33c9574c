// Stands in for Prism 8.1 (Prism.Services.Dialogs.IDialogResult, DialogResult and ButtonResult).
namespace Prism.Services.Dialogs;

/// <summary>
/// Lacks Prism's Abort, Retry, Ignore, Yes and No values.
/// </summary>
public enum ButtonResult
{
    None = 0,
    OK = 1,
    Cancel = 2,
}

public interface IDialogResult
{
    ButtonResult Result { get; }
}

public class DialogResult : IDialogResult
{
    public DialogResult()
    {
    }

    public DialogResult(ButtonResult result)
    {
        Result = result;
    }

    public ButtonResult Result { get; private set; }
}
