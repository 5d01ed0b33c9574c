/*
 * Wraps one ITag and keeps Values, a list of TagValueViewModel, in step with the tag's Values
 * stream. The constructor fills the list from the current value, then replaces its whole content
 * on each later notification. When the tag sets GuiGrouping, the default collection view of Values
 * groups items by their Group property. The subscription is held in _d until Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Runtime.Serialization;

using Reactive.Bindings;
using Reactive.Bindings.Extensions;

using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.WPF.Collection;

using Sr = Cydevex.SourceGenerators;
using W = System.Windows;
using System.Windows.Data;

namespace Cydevex.JukeDoX4.Tags;

/// <summary>
/// タグのビューモデルを表します。このクラスは継承できません。
/// </summary>
[Sr::Disposable.Disposable("_d")]
public sealed class TagViewModel : IDisposable {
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
	/// インスタンスを初期化します。
	/// </summary>
	/// <param name="tag">タグを指定します。</param>
	/// <param name="input">入力を指定します。</param>
	public TagViewModel(ITag tag, ITagInputPublisher input) {
		Tag = tag;
		// Filling from tag.Values.Value means the list already has content before the first
		// notification arrives.
		Values = new ManualOnlyObservableList<TagValueViewModel>(CreateValueViewModels(tag, tag.Values.Value, input));
		Values.MakeSafeBindable();
		if(tag.GuiGrouping) {
			// Grouping is set on the default view, which an items control bound straight to Values
			// uses. "Group" refers to TagValueViewModel.Group, which returns TagValue.Group.
			var view = CollectionViewSource.GetDefaultView(Values);
			view.GroupDescriptions.Add(new PropertyGroupDescription("Group"));
		}
		tag.Values
			.Subscribe(obj => {
				// Each notification rebuilds the list from scratch, so its order always matches
				// the order of the latest value list.
				Values.Clear();
				foreach (var x in CreateValueViewModels(tag, obj, input)) {
					Values.Add(x);
				}
				// Refresh runs once, after the clear and the adds of a batch.
				Values.Refresh();
				return;
			})
			.AddTo(_d);
		return;
	}
	/// <summary>
	/// タグ情報を参照します。
	/// </summary>
	public ITag Tag { get; }
	/// <summary>
	/// タグの値を参照します。
	/// </summary>
	public ManualOnlyObservableList<TagValueViewModel> Values { get; }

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
		if (disposing) {
			_d.Dispose();
		}
		disposedValue = true;
	}
	/// <summary>
	/// インスタンスを破棄します。
	/// </summary>
	~TagViewModel() {
		Dispose(false);
	}

	/// <summary>
	/// タグ値のビューモデルを作成します。
	/// </summary>
	/// <param name="tag">タグを指定します。</param>
	/// <param name="list">タグ値の一覧を指定します。</param>
	/// <param name="input">入力を指定します。</param>
	/// <returns>タグ値のビューモデルを返します。</returns>
	internal static IEnumerable<TagValueViewModel> CreateValueViewModels(ITag tag, IReadOnlyList<TagValue> list, ITagInputPublisher input) {
		// The result is lazy: each enumeration creates new view models, so callers enumerate it
		// only once. The constructor and the subscription each do so.
		return list.Select(x => new TagValueViewModel(tag, x, input));
	}
}
