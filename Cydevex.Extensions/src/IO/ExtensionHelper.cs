namespace Cydevex.Extensions.IO;

/// <summary>
/// Converts between the stored form of an extension (".txt") and the filter form ("*.txt").
/// "*.*" is kept as it is in both directions.
/// </summary>
public static class ExtensionHelper
{
    public static string RemoveAsterisk(string extension)
    {
        if (extension == "*.*") return extension;
        return extension.StartsWith('*') ? extension[1..] : extension;
    }

    public static string AddAsterisk(string extension)
    {
        if (extension == "*.*") return extension;
        return extension.StartsWith('*') ? extension : "*" + extension;
    }
}
