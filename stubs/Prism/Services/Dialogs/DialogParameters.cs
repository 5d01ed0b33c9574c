// Stands in for Prism 8.1 (Prism.Services.Dialogs.IDialogParameters and DialogParameters): the
// key/value pairs handed to a dialog when it opens.
using System.Collections;

namespace Prism.Services.Dialogs;

public interface IDialogParameters : IEnumerable<KeyValuePair<string, object>>
{
    void Add(string key, object value);
}

public class DialogParameters : IDialogParameters
{
    private readonly List<KeyValuePair<string, object>> _entries = new();

    public void Add(string key, object value) => _entries.Add(new KeyValuePair<string, object>(key, value));

    public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
