/*
 * Inserts text from a symbol pad into SymTextBox over the current selection and leaves the caret
 * just after it.
 */
using Cydevex.Extensions;
using Cydevex.Voices.HitVoice.Symbol;
using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Voices.HitVoice.Symbol
{
    /// <summary>
    /// 単語辞書一覧画面
    /// </summary>
    public partial class HitVoiceSymDictionaryControl : UserControl
    {
        public HitVoiceSymDictionaryControl()
        {
            InitializeComponent();
        }

        private void HitVoiceSymPad_OnInputted(object sender, EventArgs<string> e)
        {
            var value = e.Value;
            if (value != null)
            {
                SymTextBox.SelectedText = value;
                // Assigning SelectedText leaves the inserted text selected, so this moves the
                // caret past it and then collapses the selection.
                SymTextBox.SelectionStart += SymTextBox.SelectionLength;
                SymTextBox.SelectionLength = 0;
            }
        }
    }
}
