/*
 * Provides one shared IDisposable whose Dispose does nothing; the private constructor makes
 * Instance the only object.
 */
namespace Cydevex.Extensions;

public sealed class EmptyDisposable : IDisposable
{
    private EmptyDisposable()
    {
    }

    public static EmptyDisposable Instance { get; } = new();

    public void Dispose()
    {
    }
}
