namespace Cydevex.Extensions.Validation;

/// <summary>
/// Defines the validator.
/// </summary>
public static class Validator
{
    /// <summary>
    /// Creates a new instance of ValidatorBuilder.
    /// </summary>
    /// <typeparam name="T">Target type.</typeparam>
    /// <returns>Instance of ValidatorBuilder.</returns>
    public static ValidatorBuilder<T> Create<T>() => new();
}
