/*
 * Code-behind for the chapter selector view; the constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Edit.TextEditor.Chapter;

/// <summary>
/// ChapterSelectorView.xaml の相互作用ロジック
/// </summary>
public partial class ChapterSelectorView : UserControl
{
    public ChapterSelectorView()
    {
        InitializeComponent();
    }
}
