namespace Cydevex.Extensions.Audio.Recording;

public static class EncodeProfileExtension
{
    /// <summary>
    /// Creates an encoder on its own thread and opens the output file there; dispose it to finish
    /// the file.
    /// </summary>
    public static async Task<IAsyncStreamEncoder> GetAsyncStreamEncoder(this IEncodeProfile self, string path, CancellationToken cancellationToken)
    {
        var encoder = new AsyncStreamEncoder(self);
        await encoder.Initialize(path, cancellationToken);
        return encoder;
    }
}
