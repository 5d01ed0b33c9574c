/*
 * Event payload holding one tag and its value, both set only by the constructor and read-only
 * afterward.
 */
using System;

namespace Cydevex.Extensions.Text.Tags;

public sealed class TagInputEventArgs : EventArgs
{
    public TagInputEventArgs(ITag tag, TagValue tagValue)
    {
        Tag = tag;
        TagValue = tagValue;
    }

    public ITag Tag { get; }
    public TagValue TagValue { get; }
}
