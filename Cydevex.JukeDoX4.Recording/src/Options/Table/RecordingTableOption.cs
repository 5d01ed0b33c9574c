/*
 * Holds the user's table recording choices as four reactive properties: how tables are cut into
 * units, which direction is read first, and the horizontal and vertical reading order. Each
 * property is created with its default and added to _d, so disposing the option disposes all four.
 */
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Collections.Table;
using Cydevex.SourceGenerators.Disposable;
using System;
using System.Reactive.Disposables;

namespace Cydevex.JukeDoX4.Recording.Options.Table;

[Disposable("_d")]
public sealed partial class RecordingTableOption : IDisposable
{
	/// <summary>
	/// Tables are recorded whole, read left to right and top to bottom, until the user changes it.
	/// </summary>
	public RecordingTableOption()
	{
		TableRecordingSplitOption = new ReactivePropertySlim<TableRecordingSplitOption>(Table.TableRecordingSplitOption.All)
			.AddTo(_d);
		// The global-qualified name is needed because, inside this class, the name
		// TableOrientationPriority refers to the property rather than the enum type.
		TableOrientationPriority = new ReactivePropertySlim<TableOrientationPriority>(global::Cydevex.Extensions.Collections.Table.TableOrientationPriority.HorizontalFirst)
			.AddTo(_d);
		TableHorizontalOrientation = new ReactivePropertySlim<TableHorizontalOrientation>(global::Cydevex.Extensions.Collections.Table.TableHorizontalOrientation.LeftToRight)
			.AddTo(_d);
		TableVerticalOrientation = new ReactivePropertySlim<TableVerticalOrientation>(global::Cydevex.Extensions.Collections.Table.TableVerticalOrientation.TopToBottom)
			.AddTo(_d);
	}

	public ReactivePropertySlim<TableRecordingSplitOption> TableRecordingSplitOption { get; }

	public ReactivePropertySlim<TableOrientationPriority> TableOrientationPriority { get; }

	public ReactivePropertySlim<TableHorizontalOrientation> TableHorizontalOrientation { get; }

	public ReactivePropertySlim<TableVerticalOrientation> TableVerticalOrientation { get; }
}
