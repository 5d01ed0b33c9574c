/*
 * Keeps a sorted snapshot of the mute entries in a data store and filters it per voice. OnChanged
 * replaces the cached array. GetEntries filters whichever array was stored last, so it yields
 * nothing until OnChanged has run once.
 */
using System.Reactive.Disposables;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.DataStore;
using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.Voices.Dictionary.Mute;

[Disposable( "_d" )]
public sealed partial class MuteDataStoreProvider : IVoiceDataStoreEventHandler, IDisposable
{
	public MuteDataStoreProvider()
	{
		Cache = new ReactivePropertySlim<IReadOnlyList<MuteEntry>>( Array.Empty<MuteEntry>() ).AddTo( _d );
	}

	private ReactivePropertySlim<IReadOnlyList<MuteEntry>> Cache { get; }

	public void OnChanged( IDataStore context )
	{
		// Longest words come first, and ties are broken alphabetically, so "abcd" is listed before
		// both "abc" and "abd".
		Cache.Value = context.Set<MuteEntry>()
			.GetLatest()
			.OrderByDescending( x => x.Word.Length )
			.ThenBy( x => x.Word )
			.ToArray();
	}

	public IEnumerable<MuteEntry> GetEntries( IVoice? currentVoice ) =>
		Cache.Value.Where( e => e.IsTarget( currentVoice ) );
}
