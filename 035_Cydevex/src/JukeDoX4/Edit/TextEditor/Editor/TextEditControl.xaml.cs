using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Edit.TextEditor.Editor
{
    /// <summary>
    /// テキスト編集のTextEditのユーザーコントロール
    /// </summary>
    public partial class TextEditControl : UserControl
    {
        /// <summary>
        /// <see cref="TextEditControl"/> を生成します
        /// </summary>
        public TextEditControl()
        {
            // Loads the XAML that creates the AvalonEdit editor named TextEditor.
            InitializeComponent();
        }
    }
}
