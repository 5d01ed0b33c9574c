/*
 * Reads and writes dictionary entries as a JSON array of string-to-string objects. ReadAsync
 * deserializes the whole file into a list of dictionaries and wraps each one in a
 * JsonDictionaryEntry, which just hands that dictionary back from ToIntermediate. WriteAsync does
 * the reverse: it calls ToIntermediate on every entry and serializes the resulting array. Both
 * methods print any exception to the console and rethrow it.
 */
using System.Text.Encodings.Web;
using System.Text.Json;
using Cydevex.Extensions.Text;
using Cydevex.Voices.Dictionary.Import;

namespace Cydevex.Voices.Dictionary.IO
{
	public sealed class JsonDictionaryEntry : IImportableDictionaryEntry
	{
		private readonly IReadOnlyDictionary<string, string> _dictionary;

		public JsonDictionaryEntry( IReadOnlyDictionary<string, string> dictionary )
		{
			_dictionary = dictionary;
		}

		public IReadOnlyDictionary<string, string> ToIntermediate()
		{
			return _dictionary;
		}
	}

	public sealed class JsonDictionaryFile : IDictionaryFileReader, IDictionaryFileWriter
	{
		public async ValueTask<IReadOnlyList<IImportableDictionaryEntry>> ReadAsync( string file,
			CancellationToken cancellationToken )
		{
			try
			{
				await using var fileStream = File.OpenRead( file );

				var enumerable = await JsonSerializer
					.DeserializeAsync<IReadOnlyList<Dictionary<string, string>>>( fileStream, cancellationToken:cancellationToken );

				// A file whose top-level JSON value is the literal null deserializes to null, and
				// is treated as an empty list rather than an error.
				if( enumerable is null )
				{
					return Array.Empty<IImportableDictionaryEntry>();
				}

				return enumerable
					.Select( x => new JsonDictionaryEntry( x ) )
					.ToArray();
			}
			catch( Exception e )
			{
				Console.WriteLine( e );
				throw;
			}
		}

		public async ValueTask WriteAsync( IReadOnlyList<IImportableDictionaryEntry> entries,
			string file,
			CancellationToken cancellationToken )
		{
			try
			{
				IReadOnlyDictionary<string, string>[] asProperty1 = entries.Select(x=>x.ToIntermediate())
					.ToArray();

				// FileMode.Create truncates an existing file, so the written array replaces the
				// old contents completely.
				await using var output = File.Open( file, FileMode.Create, FileAccess.ReadWrite, FileShare.None );

				await JsonSerializer.SerializeAsync( output, asProperty1, _jsonSerializerOptions,
					cancellationToken:cancellationToken );
			}
			catch( Exception e )
			{
				Console.WriteLine( e );
				throw;
			}
		}

		private readonly JsonSerializerOptions _jsonSerializerOptions = new JsonSerializerOptions()
		{
			Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
		};
	}
}
