/*
 * Exposes a read-only reactive bool that tracks the FunctionRecording flag of each grade the
 * provider emits, with the subscription kept in _d.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Authentication;
using Cydevex.Extensions.Modularity;
using Cydevex.JukeDoX4.Authentication.Types;
using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.JukeDoX4.Recording;

[Disposable("_d")]
public sealed partial class RecordingFunctionLock
	: IRecordingFunctionLock
{
	[IgnoreDataMember]
	private readonly CompositeDisposable _d = new();

	public RecordingFunctionLock(IProductGradeProvider<Grade> authentication)
	{
		// Until the provider emits a grade, the value is false, the default for bool.
		CanRecord = authentication.ProductGrade.Select(x => x.FunctionRecording)
			.ToReadOnlyReactivePropertySlim()
			.AddTo(_d);
	}

	public IReadOnlyReactiveProperty<bool> CanRecord { get; }

	/// <summary>
	/// Returns the same instance as CanRecord, so both always report identical values.
	/// </summary>
	public IReadOnlyReactiveProperty<bool> Available => CanRecord;
}
