/*
 * MuteEntry is the immutable record stored for a muted word. It is keyed by Word alone and may be
 * limited to one engine or one narrator. MuteEntryEditor is its mutable, observable counterpart
 * for editing. Both build the same intermediate dictionary for export: Word always, and Engine and
 * Narrator only when they are non-null. The editor's GetResult builds a new MuteEntry from its
 * current values.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using Cydevex.Extensions.DataStore;
using Cydevex.Extensions.Text;
using Cydevex.Voices.Dictionary.Import;

namespace Cydevex.Voices.Dictionary.Mute;

/// <summary>
/// Record equality covers all three properties while GetKey uses only Word, so two entries can
/// share a key without being equal; SafeUpsert relies on that difference.
/// </summary>
public sealed record MuteEntry : IDataStoreItem, IImportableDictionaryEntry
{
	public MuteEntry()
	{
		Word     = "";
		Engine   = null;
		Narrator = null;
	}

	public MuteEntry( string word, string? engine = null, string? narrator = null )
	{
		Word     = word;
		Engine   = engine;
		Narrator = narrator;
	}

	public string  Word     { get; init; }
	public string? Engine   { get; init; }
	public string? Narrator { get; init; }

	public object[] GetKey() => new object[] { Word };

	public IReadOnlyDictionary<string, string> ToIntermediate()
	{
		var dictionary = new Dictionary<string, string>()
		{
			{ nameof( Word ), Word }
		};

		if( Engine is not null )
			dictionary.Add( nameof( Engine ), Engine );

		if( Narrator is not null )
			dictionary.Add( nameof( Narrator ), Narrator );

		return dictionary;
	}

	public event PropertyChangedEventHandler? PropertyChanged;

	/// <summary>
	/// A null property name tells listeners that every property may have changed.
	/// </summary>
	public void RaisePropertyChanged() => OnPropertyChanged( new PropertyChangedEventArgs( null ) );

	public bool IsValidate() => Word.IsNotNullOrEmpty();

	private void OnPropertyChanged( PropertyChangedEventArgs e ) => PropertyChanged?.Invoke( this, e );

	/// <summary>
	/// A null voice matches every entry. A set Narrator must equal the voice's IdText, and Engine
	/// is then ignored. Otherwise an empty Engine matches any voice, and a set Engine must equal
	/// DisplayEngineName.
	/// </summary>
	public bool IsTarget( IVoice? voice )
	{
		if( voice is null )
			return true;

		if( Narrator is not null )
			return Narrator.Equals( voice.IdText );

		return string.IsNullOrEmpty( Engine ) || Engine.Equals( voice.DisplayEngineName );
	}
}

public sealed partial class MuteEntryEditor : ObservableObject, IDataStoreItemEditor<MuteEntry>
{
	public MuteEntryEditor( string word, string? engine, string? narrator )
	{
		_word     = word;
		_engine   = engine;
		_narrator = narrator;
	}

	public MuteEntryEditor( string word )
	{
		_word     = word;
		_engine   = null;
		_narrator = null;
	}

	public MuteEntryEditor()
	{
		_word     = "";
		_engine   = null;
		_narrator = null;
	}

	[ObservableProperty]
	private string _word;

	[ObservableProperty]
	private string? _engine;

	[ObservableProperty]
	private string? _narrator;

	public void UpdateAll( MuteEntry self )
	{
		// Backing fields are written directly, skipping the generated setters, so the single
		// OnPropertyChanged(string.Empty) below is the only notification, covering all properties.
		_word     = self.Word;
		_engine   = self.Engine;
		_narrator = self.Narrator;

		OnPropertyChanged( string.Empty );
	}

	public MuteEntry GetResult()
	{
		return new MuteEntry( Word, Engine, Narrator );
	}

	public object[] GetKey() => new object[] { Word };

	public bool IsValidate() => Word.IsNotNullOrEmpty();

	/// <summary>
	/// Word is left as it is because it is the key; only the non-key values are copied.
	/// </summary>
	public void UpdateValues( MuteEntry self )
	{
		_engine   = self.Engine;
		_narrator = self.Narrator;

		OnPropertyChanged( string.Empty );
	}

	public IReadOnlyDictionary<string, string> ToIntermediate()
	{
		var dictionary = new Dictionary<string, string>()
		{
			{ nameof( Word ), Word }
		};

		if( Engine is not null )
			dictionary.Add( nameof( Engine ), Engine );

		if( Narrator is not null )
			dictionary.Add( nameof( Narrator ), Narrator );

		return dictionary;
	}
}
