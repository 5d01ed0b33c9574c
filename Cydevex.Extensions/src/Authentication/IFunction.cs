/*
 * Contract for a named feature entry: a key, a display name and status text.
 */
namespace Cydevex.Extensions.Authentication;

public interface IFunction
{
    string Key { get; }
    string DisplayName { get; }
    string Status { get; }
}
