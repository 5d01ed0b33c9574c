/*
 * Boolean feature entry whose Status is one of two fixed Japanese labels, chosen by State.
 */
namespace Cydevex.Extensions.Authentication;

public sealed record Function(string Key, string DisplayName, bool State) : IFunction
{
    public string Status => this.State ? "対応" : "非対応";
}
