/*
 * Outcome records in which a null Exception means success; Result<TValue> built from an exception
 * holds a default Value.
 */
namespace Cydevex.Extensions;

public sealed record Result(Exception Exception)
{
    /// <summary>
    /// The cast selects the Exception constructor over the record's one-argument copy constructor.
    /// </summary>
    public Result() : this((Exception?)null) { }
}

public sealed record Result<TValue>(TValue Value, Exception Exception)
{
    public Result(TValue value) : this(value, (Exception?)null) { }

    public Result(Exception exception) : this(default!, exception) { }
}
