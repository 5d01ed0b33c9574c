/*
 * A sealed Exception subtype with no members of its own; each constructor only forwards to the
 * base.
 */
using System;

namespace Cydevex.Extensions.Options;

public sealed class OptionImportFailedException : Exception
{
    public OptionImportFailedException() { }
    public OptionImportFailedException(string message) : base(message) { }
    /// <summary>
    /// Keeps the underlying cause available as InnerException.
    /// </summary>
    public OptionImportFailedException(string message, Exception inner) : base(message, inner) { }
}
