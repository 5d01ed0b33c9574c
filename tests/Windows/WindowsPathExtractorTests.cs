/*
 * Checks that WindowsPathExtractor lists a folder's files and subfolders in one name-sorted
 * sequence, and returns nothing for a plain file.
 */
using Cydevex.Extensions.Windows.IO;

namespace JukeDoX4.Tests.Windows;

public class WindowsPathExtractorTests
{
    [Fact]
    public void A_folder_yields_its_entries_in_name_order_and_a_plain_file_nothing()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        try
        {
            File.WriteAllText(Path.Combine(folder, "b.txt"), "");
            Directory.CreateDirectory(Path.Combine(folder, "C"));
            File.WriteAllText(Path.Combine(folder, "a.txt"), "");
            var extractor = new WindowsPathExtractor();

            // "a.txt" is written after "b.txt" but comes first, and "C" comes last, so the sort is
            // not ordinal; ordinal order would place uppercase "C" before "a.txt".
            Assert.Equal(new[] { "a.txt", "b.txt", "C" }, extractor.Extract(folder).Select(Path.GetFileName));
            Assert.Empty(extractor.Extract(Path.Combine(folder, "a.txt")));
            Assert.False(extractor.IsLink(Path.Combine(folder, "a.txt")));
        }
        finally
        {
            // The recursive delete runs in finally, so the folder is removed even when an assert
            // fails.
            Directory.Delete(folder, true);
        }
    }
}
