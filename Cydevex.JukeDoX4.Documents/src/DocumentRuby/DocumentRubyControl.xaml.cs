/*
 * Code-behind for the ruby dialog's WPF user control; it only loads the XAML-defined content
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Documents.DocumentRuby
{
    /// <summary>
    /// DocumentRubyControl.xaml の相互作用ロジック
    /// </summary>
    public partial class DocumentRubyControl : UserControl
    {
        public DocumentRubyControl()
        {
            InitializeComponent();
        }
    }
}
