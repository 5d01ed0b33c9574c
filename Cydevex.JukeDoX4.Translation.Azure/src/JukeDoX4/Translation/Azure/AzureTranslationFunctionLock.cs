/*
 * Publishes whether Azure translation may be used as a reactive boolean that follows the product
 * grade's FunctionTranslationAzure flag, and Enabled returns that same property. The grade
 * subscription is kept in _d, so disposing the lock stops it from tracking grade changes.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Authentication;
using Cydevex.JukeDoX4.Authentication.Types;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.Translators.Azure;

namespace Cydevex.JukeDoX4.Translation.Azure;

#nullable enable

/// <summary>
/// Azure翻訳機能のロック。
/// </summary>
[Disposable]
public sealed class AzureTranslationFunctionLock : IAzureTranslationFunctionLock, IDisposable
{
	/// <summary>
	/// 解放されているかどうか。
	/// </summary>
	[IgnoreDataMember]
	private bool disposedValue;

	/// <summary>
	/// 破棄保持機能。
	/// </summary>
	[IgnoreDataMember]
	private readonly CompositeDisposable _d = [];

	/// <summary>
	/// 初期化する。
	/// </summary>
	/// <param name="gradeProvider">グレードプロバイダー。</param>
	public AzureTranslationFunctionLock(IProductGradeProvider<Grade> gradeProvider)
	{
		// The current grade's flag is the initial value, so Available is right before the grade
		// source emits again. AddTo puts the subscription into _d, so Dispose ends it.
		Available = gradeProvider.ProductGrade.Select(x => x.FunctionTranslationAzure).ToReadOnlyReactivePropertySlim(gradeProvider.ProductGrade.Value.FunctionTranslationAzure).AddTo(_d);
	}

	/// <summary>
	/// 使用可能かどうかの読み取り専用反応プロパティを取得する。
	/// </summary>
	public IReadOnlyReactiveProperty<bool> Available { get; }

	/// <summary>
	/// 有効かどうかの読み取り専用反応プロパティを取得する。製品グレードで使用可能なときに有効。
	/// </summary>
	public IReadOnlyReactiveProperty<bool> Enabled => Available;

	/// <summary>
	/// 解放する。
	/// </summary>
	public void Dispose()
	{
		Dispose(true);
		// After an explicit Dispose the finalizer is not needed, so it is suppressed.
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// 解放処理の本体。
	/// </summary>
	/// <param name="disposing">解放処理中なのか。</param>
	private void Dispose(bool disposing)
	{
		// Once disposedValue is set, further Dispose calls do nothing.
		if (!disposedValue)
		{
			// The finalizer path passes false and leaves _d untouched, because managed objects may
			// already have been finalized by then.
			if (disposing)
			{
				_d.Dispose();
			}

			disposedValue = true;
		}
	}

	/// <summary>
	/// ファイナライザ。
	/// </summary>
	~AzureTranslationFunctionLock()
	{
		this.Dispose(false);
	}
}
