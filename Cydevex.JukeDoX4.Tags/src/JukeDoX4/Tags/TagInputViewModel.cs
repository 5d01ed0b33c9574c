/*
 * Exposes two reactive properties for the tag input view. Show follows the function lock's
 * Available flag. Items is rebuilt from the registry's input-allowed tags each time that stream
 * produces: the tags are ordered by GuiPriority, grouped by Group, and each group becomes a
 * TagGroupViewModel that uses the same input publisher. Both pipelines are collected in _d and
 * released by Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;

using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions.Text.Tags;
using Cydevex.SourceGenerators;

using Sr = Cydevex.SourceGenerators;

namespace Cydevex.JukeDoX4.Tags;

/// <summary>
/// タグ入力のビューモデルを提供します。このクラスは継承できません。
/// </summary>
[Sr::Disposable.Disposable("_d")]
public sealed class TagInputViewModel : BindableBase, IDisposable {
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
	/// 表示状態を参照します。
	/// </summary>
	public ReadOnlyReactivePropertySlim<bool> Show { get; }
	/// <summary>
	/// 入力許可情報を参照します。
	/// </summary>
	public ReadOnlyReactivePropertySlim<IReadOnlyList<TagGroupViewModel>> Items { get; }

	/// <summary>
	/// インスタンスを初期化します。
	/// </summary>
	/// <param name="functionLock">機能タグの入力ロックを指定します。</param>
	/// <param name="tagRegistry">タグの登録機能を指定します。</param>
	/// <param name="tagInput">タグの入力機能を指定します。</param>
	public TagInputViewModel(
		ITagFunctionLock functionLock,
		ITagRegistry tagRegistry,
		ITagInputPublisher tagInput) {
		// Before Available produces a value, Show holds default false. DistinctUntilChanged
		// suppresses repeated values, and RaiseLatestValueOnSubscribe gives each new subscriber
		// the current value.
		Show = functionLock.Available
			.ToReadOnlyReactivePropertySlim(mode: ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe)
			.AddTo(_d);
		// The empty array is the starting value, so the view has a list before any tags arrive.
		// Each CreateItems call returns a new list, so DistinctUntilChanged, which compares
		// references here, still lets every tag change through.
		Items = tagRegistry.InputAllowedTags
			.ToReadOnlyReactivePropertySlim()
			.Select(x => CreateItems(x, tagInput))
			.ToReadOnlyReactivePropertySlim(Array.Empty<TagGroupViewModel>(), ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe)
			.AddTo(_d);
		return;
	}
	/// <summary>
	/// 入力許可情報のビューモデルのリストを作成します。
	/// </summary>
	/// <param name="tags">入力許可情報を指定します。</param>
	/// <param name="tagInput">タグの入力機能を指定します。</param>
	/// <returns>入力許可情報のビューモデルのリストを返します。</returns>
	private IReadOnlyList<TagGroupViewModel> CreateItems(IReadOnlyList<ITag> tags, ITagInputPublisher tagInput) {
		// Materializing the lazy enumeration builds the groups once; otherwise every enumeration
		// by the view would regroup and create new view models.
		return Enumerate(tags, tagInput)
			.ToList()
			.AsReadOnly();
	}
	/// <summary>
	/// 入力許可情報のビューモデルを列挙します。
	/// </summary>
	/// <param name="tags">入力許可情報を指定します。</param>
	/// <param name="tagInput">タグの入力機能を指定します。</param>
	/// <returns>入力許可情報のビューモデルを返します。</returns>
	private IEnumerable<TagGroupViewModel> Enumerate(IReadOnlyList<ITag> tags, ITagInputPublisher tagInput) {
		// GroupBy keeps groups in the order of their first element, so sorting first orders the
		// groups by their lowest GuiPriority. For example, with A(X, 3), B(Y, 1) and C(X, 2), the
		// sorted order is B, C, A, so group Y comes before group X.
		foreach (var grouping in tags.OrderBy(x => x.GuiPriority).GroupBy(x => x.Group)) {
			yield return TagGroupViewModel.Create(grouping, tagInput);
		}
	}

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
		// A repeated call returns here, so _d is disposed at most once.
		if (disposedValue) {
			return;
		}
		// Only an explicit Dispose releases _d; the finalizer passes false and leaves managed
		// objects alone.
		if (disposing) {
			_d.Dispose();
		}
		disposedValue = true;
	}
	/// <summary>
	/// インスタンスを破棄します。
	/// </summary>
	~TagInputViewModel() {
		Dispose(false);
	}
}
