using System.Runtime.Serialization;
using DocumentFormat.OpenXml;
using Microsoft.Extensions.Logging;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Logging;

namespace Cydevex.Documents.Pptx.Extensions;

/// <summary>
/// Provides extension utilities for the <see cref="DocumentFormat.OpenXml.OpenXmlElement"/> type.<br />
/// Includes methods for navigating the ancestors of an element.
/// </summary>
[Logging]
public static class OpenXmlElementExtension
{
    /// <param name="self"><see cref="OpenXmlElement"/> instance</param>
    extension(OpenXmlElement self)
    {
        /// <summary>
        /// Gets the closest preceding ancestor of the specified type <typeparamref name="TElement"/>.
        /// </summary>
        /// <typeparam name="TElement">
        /// The type of the ancestor to retrieve.<br />
        /// Must inherit from <see cref="DocumentFormat.OpenXml.OpenXmlElement" />.
        /// </typeparam>
        /// <returns>The first matching ancestor instance, or <see langword="null" /> if no ancestor exists.</returns>
        public TElement? GetAscendant<TElement>()
            where TElement : OpenXmlElement
        {
            // The search starts at the parent, so the element itself is never returned even when
            // it is a TElement.
            var current = self.Parent;
            while (current is not null)
            {
                // This is a type test, so a subclass of TElement also matches, and the nearest
                // match wins over any further up.
                if (current is TElement p)
                    return p;
                current = current.Parent;
            }
            
            // Reached when the element is detached or the root, or when no ancestor matches;
            // callers must handle null.
            return null;
        }
    }
    
    [IgnoreDataMember]
    private static readonly ILogger StaticLogger = LogManager.CreateLogger(nameof(OpenXmlElementExtension));
}
