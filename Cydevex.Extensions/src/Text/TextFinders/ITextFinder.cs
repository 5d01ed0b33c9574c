/*
 * Extends the non-generic finder with overloads that also return a context value for the match,
 * declared non-null whenever the method returns true. The non-generic StartsWith, EndsWith, Find
 * and FindLast get default implementations that call these overloads and discard the context. An
 * implementing type therefore needs to provide only the four context-returning methods.
 */
using System.Diagnostics.CodeAnalysis;

namespace Cydevex.Extensions.Text.TextFinders;

public interface ITextFinder<TContext> : ITextFinder
{
    bool StartsWith(scoped in Microsoft.Extensions.Primitives.StringSegment check, out int consumed, [NotNullWhen(true)] out TContext? context);

    bool EndsWith(scoped in Microsoft.Extensions.Primitives.StringSegment check, out int consumed, [NotNullWhen(true)] out TContext? context);

    bool Find(scoped in Microsoft.Extensions.Primitives.StringSegment check, out Microsoft.Extensions.Primitives.StringSegment found, [NotNullWhen(true)] out TContext? context);
    
    bool FindLast(scoped in Microsoft.Extensions.Primitives.StringSegment check, out Microsoft.Extensions.Primitives.StringSegment found, [NotNullWhen(true)] out TContext? context);

    /// <summary>
    /// As explicit default implementations, these bodies are reached only through an ITextFinder
    /// reference, not through the implementing class itself.
    /// </summary>
    bool ITextFinder.StartsWith(scoped in Microsoft.Extensions.Primitives.StringSegment check, out int consumed)
        => StartsWith(check, out consumed, out _);

    bool ITextFinder.EndsWith(scoped in Microsoft.Extensions.Primitives.StringSegment check, out int consumed)
        => EndsWith(check, out consumed, out _);

    bool ITextFinder.Find(scoped in Microsoft.Extensions.Primitives.StringSegment check, out Microsoft.Extensions.Primitives.StringSegment found)
        => Find(check, out found, out _);
    
    bool ITextFinder.FindLast(scoped in Microsoft.Extensions.Primitives.StringSegment check, out Microsoft.Extensions.Primitives.StringSegment found)
        => FindLast(check, out found, out _);
}
