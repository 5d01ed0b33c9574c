/*
 * Relays each InputTag call at once to TagInput subscribers by wrapping the tag and value in new
 * event args and raising the event with itself as sender; with no subscribers the call does
 * nothing.
 */
using System;

namespace Cydevex.Extensions.Text.Tags;

public sealed class TagInputService : ITagInputPublisher, ITagInputSubscriber
{
	public event EventHandler<TagInputEventArgs>? TagInput;

	public void InputTag(ITag tag, TagValue tagValue)
	{
		OnTagInput(tag,tagValue);
	}

	private void OnTagInput(ITag tag, TagValue tagValue)
	{
		TagInputEventArgs e = new TagInputEventArgs(tag, tagValue);
		OnTagInput(e);
	}

	private void OnTagInput(TagInputEventArgs e)
	{
		TagInput?.Invoke(this, e);
	}
}
