using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Text.Tags;
using System;
using System.Reactive.Disposables;
using System.Runtime.Serialization;
using Sr = Cydevex.SourceGenerators;

namespace Cydevex.JukeDoX4.Tags;

/// <summary>
/// タグ値のビューモデルを表します。このクラスは継承できません。
/// </summary>
[Sr::Disposable.Disposable("_d")]
public sealed class TagValueViewModel : IDisposable {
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
	/// <param name="tag">タグを指定します。</param>
	/// <param name="tagValue">タグ値を指定します。</param>
	/// <param name="input">入力を指定します。</param>
	public TagValueViewModel(ITag tag, TagValue tagValue, ITagInputPublisher input) {
		_input = input;
		Tag = tag;
		TagValue = tagValue;
		// The command has no execution condition, so every click inserts the value. Adding it to
		// _d ends its subscription on Dispose.
		Command = new ReactiveCommand()
			.WithSubscribe(OnNext)
			.AddTo(_d);
	}

	/// <summary>
	/// タグ情報を参照します。
	/// </summary>
	public ITag Tag { get; }
	/// <summary>
	/// タグ値の情報を参照します。
	/// </summary>
	public TagValue TagValue { get; }
	/// <summary>
	/// コマンドを参照します。
	/// </summary>
	public ReactiveCommand Command { get; }
	/// <summary>
	/// Header and Group exist for binding. The TagViewModel grouping refers to Group by name, so
	/// renaming it silently stops value grouping.
	/// </summary>
	public string Header {
		get { return TagValue.Name; }
	}
	public object Group {
		get { return TagValue.Group; }
	}
	private readonly ITagInputPublisher _input;
	private void OnNext() {
		// Both the tag and the chosen value are passed, so the publisher receives the whole pair.
		_input.InputTag(Tag, TagValue);
		return;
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
	~TagValueViewModel() {
		Dispose(false);
	}
}
