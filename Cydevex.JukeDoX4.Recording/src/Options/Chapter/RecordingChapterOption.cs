/*
 * Holds one observable flag, EnablePerChapter, which starts as false; the property is added to _d,
 * so disposing the option also disposes the flag.
 */
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.SourceGenerators.Disposable;
using System;
using System.Reactive.Disposables;

namespace Cydevex.JukeDoX4.Recording.Options.Chapter;

[Disposable("_d")]
public sealed partial class RecordingChapterOption : IDisposable
{
	public RecordingChapterOption()
	{
		EnablePerChapter = new ReactivePropertySlim<bool>(false)
			.AddTo(_d);
	}

	public ReactivePropertySlim<bool> EnablePerChapter { get; }
}
