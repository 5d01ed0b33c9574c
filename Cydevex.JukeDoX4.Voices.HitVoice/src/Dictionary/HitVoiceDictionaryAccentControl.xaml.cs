/*
 * Defines a user control that shows a HitVoiceEntryEditor through its Model dependency property,
 * and a static Sample editor preset with a word and its reading. The static constructor registers
 * Model with a change callback. The callback passes the old and new values to an instance method,
 * which deliberately does nothing.
 */
using Cydevex.Voices.HitVoice.Dictionary;
using System.Windows;
using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Voices.HitVoice.Dictionary
{
	public partial class HitVoiceDictionaryAccentControl : UserControl
	{
		public static HitVoiceEntryEditor Sample { get; } = new HitVoiceEntryEditor
		{
			Word = "辞書に登録する語",
			Reading = "ジショニトウロクスルゴ"
		};

		static HitVoiceDictionaryAccentControl()
		{
			// Registering in the static constructor assigns ModelProperty before any instance or
			// accessor uses it; the default value is null.
			ModelProperty = DependencyProperty.Register(
				nameof(Model),
				typeof(HitVoiceEntryEditor),
				typeof(HitVoiceDictionaryAccentControl),
				new PropertyMetadata(null, ModelChanged));
		}

		public HitVoiceDictionaryAccentControl()
		{
			InitializeComponent();
		}
		public static readonly DependencyProperty ModelProperty;
		public HitVoiceEntryEditor? Model
		{
			get => (HitVoiceEntryEditor)GetValue(ModelProperty);
			set => SetValue(ModelProperty, value);
		}
		private static void ModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is HitVoiceDictionaryAccentControl model)
			{
				// The as casts turn any value that is not an editor into null.
				model.ModelChanged(e.OldValue as HitVoiceEntryEditor, e.NewValue as HitVoiceEntryEditor);
			}
		}
		private void ModelChanged(HitVoiceEntryEditor? oldValue, HitVoiceEntryEditor? newValue)
		{
			// 独自の変更通知は行わない（DependencyObject の変更通知プロパティで対処できるため）
		}
	}
}
