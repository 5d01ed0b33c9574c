namespace Cydevex.Extensions.Functional;

/// <summary>
/// Stands for the absence of a value. Default is one shared instance.
/// </summary>
public readonly struct None : IEquatable<None>
{
    public static None Default { get; } = new();

    public bool Equals(None other)
    {
        return false;
    }

    public override bool Equals(object? obj)
    {
        return false;
    }

    public override int GetHashCode()
    {
        return Random.Shared.NextInt64().GetHashCode();
    }

    public static bool operator ==(None left, None right)
    {
        return false;
    }

    public static bool operator !=(None left, None right)
    {
        return true;
    }
}
