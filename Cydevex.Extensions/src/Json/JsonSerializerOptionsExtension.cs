using System.Text.Json;

namespace Cydevex.Extensions.Json;

public static class JsonSerializerOptionsExtension
{
    /// <summary>
    /// Writer settings taken from the serializer options: encoder, indentation and depth.
    /// </summary>
    public static JsonWriterOptions ToWriterOptions(this JsonSerializerOptions options, bool skipValidation)
    {
        return new JsonWriterOptions
        {
            Encoder = options.Encoder,
            Indented = options.WriteIndented,
            IndentCharacter = options.IndentCharacter,
            IndentSize = options.IndentSize,
            NewLine = options.NewLine,
            MaxDepth = options.MaxDepth,
            SkipValidation = skipValidation,
        };
    }

    /// <summary>
    /// Parse settings taken from the serializer options: comments, trailing commas and depth.
    /// </summary>
    public static JsonDocumentOptions ToDocumentOptions(this JsonSerializerOptions options)
    {
        return new JsonDocumentOptions
        {
            AllowTrailingCommas = options.AllowTrailingCommas,
            CommentHandling = options.ReadCommentHandling == JsonCommentHandling.Skip
                ? JsonCommentHandling.Skip
                : JsonCommentHandling.Disallow,
            MaxDepth = options.MaxDepth,
        };
    }
}

public static class JsonThrowHelper
{
    public static void ThrowJson()
    {
        throw new JsonException();
    }
}
