/*
 * Code-behind for a control that edits one symbol dictionary entry, exposing the editor through
 * the Model dependency property along with a static sample editor and its element list.
 */
using System.Windows;
using System.Windows.Controls;
using Cydevex.Voices.HitVoice.Symbol;

namespace Cydevex.JukeDoX4.Voices.HitVoice.Symbol
{
    /// <summary>
    /// 辞書項目編集画面
    /// </summary>
    public partial class HitVoiceSymbolEntryControl : UserControl
    {
        public HitVoiceSymbolEntryControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registered with a null default, so the control has no entry until an editor is assigned
        /// or bound.
        /// </summary>
        public readonly static DependencyProperty ModelProperty =
            DependencyProperty.Register(
                nameof(Model),
                typeof(HitVoiceSymEntryEditor),
                typeof(HitVoiceSymbolEntryControl),
                new PropertyMetadata(default(HitVoiceSymEntryEditor)));

        public HitVoiceSymEntryEditor Model
        {
            get => (HitVoiceSymEntryEditor)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }

        /// <summary>
        /// A single shared instance, created once, that pairs a sample Word with its Sym string.
        /// </summary>
        public static HitVoiceSymEntryEditor SampleModel { get; } = new HitVoiceSymEntryEditor()
        {
            Word = "辞書に登録した語を対応した発音記号列に置き換えます。",
            Sym = "ｼﾞ'ｼｮﾆ/ﾄｰﾛｸｼ>ﾀ/ｺﾞ'ｵ/ﾀｲｵｰｼ>ﾀ|2ﾊﾂｵﾝｷｺﾟ'ｰﾚﾂﾆ/ｵｷ>ｶｴﾏ'ｽ>.",
        };

        /// <summary>
        /// Returns the Elements of that same shared SampleModel on every access.
        /// </summary>
        public static Extensions.Collections.ObjectModel.ManualOnlyObservableList<IHitVoiceSymbolElement> SampleElements =>
            SampleModel.Elements;
    }
}
