/*
 * A unit-like value type that carries no data. Every None equals every other and hashes to 0, and
 * None.Default gives a shared instance for code that needs a value but has nothing to hold.
 */
namespace Cydevex.Extensions.Functional;

public readonly struct None : IEquatable<None>
{
    public static None Default { get; } = new();

    public bool Equals(None other)
    {
        return true;
    }

    public override bool Equals(object? obj)
    {
        return obj is None;
    }

    public override int GetHashCode()
    {
        return 0;
    }

    public static bool operator ==(None left, None right)
    {
        return true;
    }

    public static bool operator !=(None left, None right)
    {
        return false;
    }
}
