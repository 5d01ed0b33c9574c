/*
 * Pipe applies a function to any value. Let applies it only when a nullable struct has a value or
 * a reference is non-null. Otherwise Let returns a fallback value or the result of a fallback
 * factory.
 */
namespace Cydevex.Extensions;

public static class PipeExtension
{
    public static TR Pipe<T, TR>(this T obj, Func<T, TR> func)
    {
        return func(obj);
    }

    public static TR Let<T, TR>(this T? value, Func<T, TR> func, TR onNull) where T : struct
    {
        if (value.HasValue)
        {
            return func(value.Value);
        }

        return onNull;
    }

    /// <summary>
    /// In this form the fallback is computed lazily: onNull runs only when value has no value.
    /// </summary>
    public static TR Let<T, TR>(this T? value, Func<T, TR> func, Func<TR> onNull) where T : struct
    {
        if (value.HasValue)
        {
            return func(value.Value);
        }

        return onNull();
    }

    /// <summary>
    /// The class constraint keeps these overloads apart from the Nullable&lt;T&gt; ones.
    /// </summary>
    public static TR Let<T, TR>(this T value, Func<T, TR> func, TR onNull) where T : class
    {
        if (value is not null)
        {
            return func(value);
        }

        return onNull;
    }

    public static TR Let<T, TR>(this T value, Func<T, TR> func, Func<TR> onNull) where T : class
    {
        if (value is not null)
        {
            return func(value);
        }

        return onNull();
    }
}
