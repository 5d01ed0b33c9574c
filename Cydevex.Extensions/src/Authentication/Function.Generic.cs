/*
 * Feature entry whose Status is computed by GetStatus from State on each read.
 */
namespace Cydevex.Extensions.Authentication;

public sealed record Function<T>(string Key, string DisplayName, T State, Func<T, string> GetStatus) : IFunction
{
    public string Status => this.GetStatus(this.State);
}
