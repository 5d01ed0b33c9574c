/*
 * Checks the Windows dialog filter strings built from DialogFilter: each filter is a description,
 * a bar, and its semicolon-joined patterns.
 */
using Cydevex.Extensions.Windows.Dialogs;

namespace JukeDoX4.Tests.Windows;

public class DialogFilterTests
{
    [Fact]
    public void A_name_with_several_extensions_lists_them_in_its_description()
    {
        Assert.Equal("画像 (*.png;*.jpg)|*.png;*.jpg", new DialogFilter("画像", "*.png", "*.jpg").Filter);
    }

    [Fact]
    public void Several_filters_end_with_a_summary_of_all_but_the_all_files_filter()
    {
        // The text name already ends with its pattern list and is kept as written. The summary
        // after all filters joins every pattern except the all-files "*.*".
        var filters = new[] { new DialogFilter("画像", "*.png", "*.jpg"), new DialogFilter("テキスト (*.txt)", "*.txt"), DialogFilter.All };

        Assert.Equal(
            "画像 (*.png;*.jpg)|*.png;*.jpg|テキスト (*.txt)|*.txt|すべてのファイル (*.*)|*.*|すべての対応ファイル (*.png;*.jpg;*.txt)|*.png;*.jpg;*.txt",
            filters.Filter());
    }
}
