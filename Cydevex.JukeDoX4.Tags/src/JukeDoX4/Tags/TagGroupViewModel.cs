using System.Collections.Generic;
using System.Linq;

using Reactive.Bindings;

using Cydevex.Extensions.Authentication;
using Cydevex.Extensions.Text.Tags;
using Cydevex.JukeDoX4.Authentication;
using Cydevex.JukeDoX4.Authentication.Types;

namespace Cydevex.JukeDoX4.Tags;
/// <summary>
/// タググループのビューモデルを表します。
/// </summary>
public sealed class TagGroupViewModel {
	/// <summary>
	/// インスタンスを作成します。
	/// </summary>
	/// <param name="group">グループ名を指定します。</param>
	/// <param name="tags">タグ情報を指定します。</param>
	public TagGroupViewModel(string group, IReadOnlyList<TagViewModel> tags) {
		Group = group;
		Tags = tags;
	}
	/// <summary>
	/// グループ名を参照します。
	/// </summary>
	public string Group { get; }
	/// <summary>
	/// タグ情報を参照します。
	/// </summary>
	public IReadOnlyList<TagViewModel> Tags { get; }

	/// <summary>
	/// タググループのビューモデルのインスタンスを作成します。
	/// </summary>
	/// <param name="grouping">グループ化されたタグ情報を指定します。</param>
	/// <param name="tagInput">タグ入力を指定します。</param>
	/// <returns>タググループのビューモデルのインスタンスを返します。</returns>
	public static TagGroupViewModel Create(IGrouping<string, ITag> grouping, ITagInputPublisher tagInput) {
		// Within a group, tags are ordered by ascending GuiPriority, and equal priorities keep
		// their input order. ToList builds each TagViewModel once, so repeated reads of Tags do
		// not create new ones.
		return new TagGroupViewModel(
			grouping.Key,
			grouping
				.OrderBy(x => x.GuiPriority)
				.Select(x => new TagViewModel(x, tagInput))
				.ToList()
				.AsReadOnly());
	}
}
