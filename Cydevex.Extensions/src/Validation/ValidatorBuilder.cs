/*
 * Collects checks that return an error string or null, and builds a function that runs them in
 * order, lazily yielding each non-null error.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Cydevex.Extensions.Validation;

public sealed class ValidatorBuilder<T>
{
    public ValidatorBuilder()
    {
        Delegates = new List<Func<T, string>>();
    }

    public List<Func<T, string>> Delegates { get; }

    public ValidatorBuilder<T> Add(Func<T, bool> check, string result)
    {
        // The result is returned when check is true, so check tests for the invalid case.
        Delegates.Add(value =>
        {
            if (!check(value)) return null;
            return result;
        });
        return this;
    }

    public ValidatorBuilder<T> Add(Func<T, string> validate)
    {
        Delegates.Add(validate);
        return this;
    }

    public Func<T, IEnumerable> Build()
    {
        // Bound to this instance, so checks added after Build still run.
        return Validate;
    }

    private IEnumerable Validate(T arg)
    {
        foreach (var d in Delegates)
        {
            if (d(arg) is { } error)
            {
                yield return error;
            }
        }
    }
}
