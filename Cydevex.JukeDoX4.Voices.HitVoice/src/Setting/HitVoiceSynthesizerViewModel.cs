/*
 * Declares a view model whose only state is _d. _d is the bag named by the Disposable attribute
 * and is excluded from serialization.
 */
using Cydevex.Voices.HitVoice;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.JukeDoX4.Voices.HitVoice.Setting
{
	[Disposable("_d")]
	public sealed partial class HitVoiceSynthesizerViewModel
	{
		[IgnoreDataMember]
		private readonly CompositeDisposable _d = new();
	}
}
