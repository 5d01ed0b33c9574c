/*
 * Collects audio elements in order and encodes all their wave streams into a single MP3 file at
 * the model's Uri under a target directory. Generate runs GenerateCore on the thread pool.
 * GenerateCore walks the elements, gives each one its start offset, and writes and disposes every
 * stream.
 */
using System.IO;
using NAudio.Wave;
using Cydevex.Extensions.Audio.Recording;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Windows.Audio.Recording;
using Cydevex.Voices.TokenHandlers;

namespace Cydevex.JukeDoX4.Exports.Daisy.Generator.Audio;

public sealed class Daisy2AudioModel 
{
	public List<Daisy2AudioElement> AudioElements { get; } = new List<Daisy2AudioElement>();

    public Daisy2AudioModel(Uri uri)
	{
		Uri = uri;
	}

	public Uri Uri { get; }

	public Daisy2AudioElement Add(IAudioData[] readingUnitSources)
	{
		Daisy2AudioElement e = new Daisy2AudioElement(readingUnitSources);
		this.AudioElements.Add(e);
		return e;
	}

	public async Task Generate(DirectoryPath directory, CancellationToken cancellationToken)
	{
		await Task.Run(
				function: async () =>
				{
					await this
						.GenerateCore(
							directory: directory,
							cancellationToken: cancellationToken);
				},
				cancellationToken: cancellationToken)
			.ConfigureAwait(false);

		return;
	}

	public async Task GenerateCore(DirectoryPath directory, CancellationToken cancellationToken)
	{
		// With no elements, no encoder is opened and no file is created.
		if (this.AudioElements.IsNullOrEmpty())
		{
			return;
		}

		// The leading slash is trimmed so the path counts as relative; otherwise Path.Combine
		// would discard the directory.
		string p = Path.Combine((string)directory, this.Uri.LocalPath.TrimStart('/'));
		TimeSpan begin = TimeSpan.Zero;

		IAsyncStreamEncoder? encoder = await MediaFoundationMp3EncodeProfile
			.Mp3Default
			.GetAsyncStreamEncoder(
				path: p,
				cancellationToken: cancellationToken);

		try
		{
			foreach (Daisy2AudioElement element in this.AudioElements)
			{
				await foreach (WaveStream? item
					in element
						.GetAudio(
							begin,
							cancellationToken))
				{
					await encoder.WriteAsync(item, cancellationToken);

					await item.DisposeAsync();
				}

				// The offsets add up, so element lengths of 3 s and 5 s give start offsets of 0
				// and 3 s.
				begin += element.Length;
			}

			return;
		}
		finally
		{
			// The encoder is disposed even when a write fails or is cancelled.
			if (encoder is not null)
			{
				await encoder.DisposeAsync();
			}
		}
	}
}
