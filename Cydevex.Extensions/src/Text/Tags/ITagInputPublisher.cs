/*
 * Contract for submitting a value entered for a given tag.
 */
namespace Cydevex.Extensions.Text.Tags;

public interface  ITagInputPublisher
{
    void InputTag(ITag tag, TagValue tagValue);
}
