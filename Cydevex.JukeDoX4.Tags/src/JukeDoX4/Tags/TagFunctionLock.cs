using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;

using Cydevex.Extensions.Authentication;
using Cydevex.Extensions.Text.Tags;
using Cydevex.JukeDoX4.Authentication.Types;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

using Sr = Cydevex.SourceGenerators;

namespace Cydevex.JukeDoX4.Tags;

/// <summary>
/// 機能タグの入力ロックを表します。このクラスは継承できません。
/// </summary>
[Sr::Disposable.Disposable("_d")]
public sealed class TagFunctionLock : ITagFunctionLock, IDisposable {
	/// <summary>
	/// 破棄済みかどうかを参照します。
	/// </summary>
	[IgnoreDataMember]
	private bool disposedValue;
	/// <summary>
	/// 破棄するインスタンスをまとめて参照します。
	/// </summary>
	[IgnoreDataMember]
	private readonly CompositeDisposable _d = new CompositeDisposable();

	/// <summary>
	/// インスタンスを作成します。
	/// </summary>
	/// <param name="authentication">認証登録サービスを指定します。</param>
	public TagFunctionLock(IProductGradeProvider<Grade> authentication) {
		// Only the FunctionTag flag of each grade is kept. DistinctUntilChanged stops a new grade
		// with the same flag from raising again. RaiseLatestValueOnSubscribe gives late
		// subscribers such as the panel's Show the current flag at once. Until the first grade
		// arrives the value is false.
		Available = authentication.ProductGrade
			.Select(x => x.FunctionTag)
			.ToReadOnlyReactivePropertySlim(mode: ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe)
			.AddTo(_d);
		// Tags are ignored whenever the grade lacks FunctionTag, so tags are read as plain text
		// under such a grade. Until the first grade arrives tags are ignored.
		IgnoreTag = Available
			.Select(x => !x)
			.ToReadOnlyReactivePropertySlim(true, ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe)
			.AddTo(_d);
		return;
	}
	/// <inheritdoc/>
	public IReadOnlyReactiveProperty<bool> Available { get; }
	/// <inheritdoc/>
	public IReadOnlyReactiveProperty<bool> IgnoreTag { get; }

	/// <inheritdoc/>
	public void Dispose() {
		Dispose(true);
		GC.SuppressFinalize(this);
	}
	/// <summary>
	/// 保持しているリソースを解放します。
	/// </summary>
	/// <param name="disposing">マネージリソースも解放するかどうかを指定します。</param>
	private void Dispose(bool disposing) {
		if (disposedValue) {
			return;
		}
		// The finalizer passes false, so _d is released only through an explicit Dispose call.
		if (disposing) {
			_d.Dispose();
		}
		disposedValue = true;
	}
	/// <summary>
	/// インスタンスを破棄します。
	/// </summary>
	~TagFunctionLock() {
		Dispose(false);
	}
}
