namespace Cydevex.Extensions.IO;

/// <summary>
/// Directory operations that System.IO.Directory lacks.
/// </summary>
public static class DirectoryEx
{
    /// <summary>
    /// Copies the files of a folder into another folder, created when missing; with recursive, the
    /// subfolders too. An existing file is replaced only with overwrite, otherwise File.Copy throws.
    /// </summary>
    public static void DirectoryCopy(string sourceDirectory, string destinationDirectory, bool recursive, bool overwrite)
    {
        var source = new DirectoryInfo(sourceDirectory);
        if (!source.Exists)
        {
            throw new DirectoryNotFoundException(sourceDirectory);
        }

        Directory.CreateDirectory(destinationDirectory);
        foreach (var file in source.EnumerateFiles())
        {
            file.CopyTo(Path.Combine(destinationDirectory, file.Name), overwrite);
        }

        if (recursive)
        {
            foreach (var directory in source.EnumerateDirectories())
            {
                DirectoryCopy(directory.FullName, Path.Combine(destinationDirectory, directory.Name), true, overwrite);
            }
        }
    }
}
