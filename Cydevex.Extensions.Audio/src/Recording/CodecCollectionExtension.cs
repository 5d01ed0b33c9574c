/*
 * Finds the first codec in a sequence that matches a name or a media type.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace Cydevex.Extensions.Audio.Recording;

public static class CodecCollectionExtension
{
    public static ICodec Get(this IEnumerable<ICodec> self, string name)
    {
        // Names match ignoring case under invariant culture. With no match, FirstOrDefault yields
        // null, and the ! only hides that from nullable analysis.
        ICodec codec = self.FirstOrDefault(x => x.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase));
        return codec!;
    }

    public static ICodec Get(this IEnumerable<ICodec> self, AudioEncoderMediaType mediaType)
    {
        ICodec codec = self.FirstOrDefault(x => x.MediaType.Equals(mediaType));
        return codec!;
    }
}
