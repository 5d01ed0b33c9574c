/*
 * Turns importable dictionary entries into mute entries and writes them to the data store. Convert
 * builds a MuteEntry from the entry's intermediate dictionary and grades the mapping with ff. It
 * also looks up any stored entry with the same word, and packs all three into a MuteImportEntry.
 * Import then acts on each MuteImportEntry by its ImportAction: Upsert overwrites, Safe goes
 * through SafeUpsert, and None skips. Other IImportEntry types are ignored. SafeUpsert leaves a
 * conflicting stored entry alone and stores the import under a numbered word instead.
 */
using System.Runtime.Serialization;
using Microsoft.Extensions.Logging;
using Cydevex.Extensions;
using Cydevex.Extensions.DataStore;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Text;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.Dictionary.Import;

namespace Cydevex.Voices.Dictionary.Mute;

[Logging( "StaticLogger" )]
public sealed partial class MuteDictionaryImportService : IDictionaryImportService
{
	public MuteDictionaryImportService( IDataStore databaseSynchronizer )
	{
		_databaseSynchronizer = databaseSynchronizer;
	}

	public ValueTask<IImportEntry> Convert( IImportableDictionaryEntry entry, CancellationToken cancellationToken )
	{
		var (e, support) = ToMuteEntry( entry );

		// The probe carries only the word, which is all that MuteEntry.GetKey returns.
		var find = _databaseSynchronizer.Find<MuteEntry>( new MuteEntry( e.Word ) );

		return ValueTask.FromResult<IImportEntry>( new MuteImportEntry( e, support, find ) );
	}

	public ValueTask Import( IReadOnlyList<IImportEntry> importEntry, CancellationToken cancellationToken )
	{
		foreach( var muteImportEntry in importEntry.OfType<MuteImportEntry>() )
		{
			switch( muteImportEntry.ImportAction )
			{
				case ImportAction.Upsert:
				{
					Upsert( muteImportEntry );
					break;
				}
				case ImportAction.Safe:
				{
					SafeUpsert( muteImportEntry );
					break;
				}
				case ImportAction.None:
				{
					break;
				}
			}
		}

		return ValueTask.CompletedTask;
	}

	private static (MuteEntry item, ImportSupportFlag support) ToMuteEntry( IImportableDictionaryEntry entry )
	{
		var intermediate = entry.ToIntermediate();

		var word = intermediate.GetWord();
		var reading = intermediate.GetReading();

		var engine = intermediate.GetEngine();
		var narrator = intermediate.GetNarrator();

		var support = ff( word, reading );

		// A missing word becomes an empty string; its support flag is already Unsupported.
		return (new MuteEntry( word ?? "", engine, narrator ), support);
	}

	[IgnoreDataMember]
	private static readonly ILogger StaticLogger = LogManager.CreateLogger( "MuteDictionaryImportService" );
	internal static ImportSupportFlag ff( string? word, string? reading )
	{
		// Word "abc" with no reading gives AsIs, and the same word with a reading gives Converted;
		// a null word gives Unsupported whatever the reading.
		return word switch
		{
			null => ImportSupportFlag.Unsupported,
			_ when reading is not null => ImportSupportFlag.Converted,
			_ => ImportSupportFlag.AsIs
		};
	}

	private void Upsert( MuteImportEntry m )
	{
		_databaseSynchronizer.Upsert( m.Entry );
	}

	// セーフモードの論理(条件)を考える。
	// 現在の値が存在しない、読みが同じなら、十分セーフ。
	// 効果としては、重複インストールをしないということ。
	//
	// 現在の値が存在して、読みが異なる場合は、問題が発生しているので、リネームして保存する。

	private void SafeUpsert( MuteImportEntry m )
	{
		var find = _databaseSynchronizer.Find<MuteEntry>( m.Entry );
		if( find is null ) // セーフ
		{
			_databaseSynchronizer.Upsert( m.Entry );

			return;
		}

		// Record equality compares Word, Engine and Narrator, so a match here means the stored
		// entry is identical.
		if( find.Equals( m.Entry ) ) // セーフ。スキップ
		{
			return;
		}

		// 不整合、同じ単語だが/以下が異なる。
		var newWord = GetSafeKey( m.Entry.Word );
		// When no free suffix is found the import is dropped without notice.
		if( newWord is null )
			return;

		var newEntry = new MuteEntry( newWord, m.Entry.Engine, m.Entry.Narrator );

		_databaseSynchronizer.Upsert( newEntry );
	}

	private string? GetSafeKey( string originalKey )
	{
		// For key "foo" and i = 1, the result is "foo＿" followed by "1" as converted by
		// KanaEx.ToZenkaku.
		string ConvertWord( string s, int i ) => s + "＿" + i.ToString().Pipe( KanaEx.ToZenkaku );

		// Tries suffixes 1, 2, 3, … and returns the first word not yet in the store; null comes
		// back only if every suffix up to int.MaxValue - 1 is taken.
		for( var i = 1; i < int.MaxValue; i++ )
		{
			var word = ConvertWord( originalKey, i );

			if( _databaseSynchronizer.Find( new MuteEntry( word ) ) is null )
			{
				return word;
			}
		}

		return null;
	}

	[IgnoreDataMember]
	private readonly IDataStore _databaseSynchronizer;
}
