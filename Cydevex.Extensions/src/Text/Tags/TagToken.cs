/*
 * Three abstract bases for tokens cut from tag-marked text, each holding the matched segment, the
 * tag that produced it, and zero, one or two typed values set once in the constructor.
 */
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.Text.Tokens;

namespace Cydevex.Extensions.Text.Tags;

public abstract class TagToken<TTag> : ITagToken where TTag : ITag
{
    /// <summary>
    /// プリミティブコンストラクタ
    /// </summary>
    /// <param name="stringSegment"></param>
    protected TagToken(StringSegment stringSegment, TTag tag) {
        // The segment points into the source string without copying it, so a token keeps that
        // string reachable.
        StringSegment = stringSegment;
        Tag = tag;
    }

    /// <summary>
    /// Exposed as ITag, so callers going through ITagToken lose the TTag type.
    /// </summary>
    public ITag Tag { get; }

    /// <summary>
    /// 実データへの参照
    /// </summary>
    public StringSegment StringSegment { get; }
}

public abstract class TagToken<TTag, TValue> : ITagToken where TTag : ITag
{
    /// <summary>
    /// プリミティブコンストラクタ
    /// </summary>
    /// <param name="stringSegment"></param>
    protected TagToken(StringSegment stringSegment,TTag tag, TValue value) {
        StringSegment = stringSegment;
        Tag=tag;
        Value = value;
    }

    public TValue Value { get; }
    public ITag Tag { get; }

    /// <summary>
    /// 実データへの参照
    /// </summary>
    public StringSegment StringSegment { get; }
}

public abstract class TagToken<TTag,TValue1,TValue2> : ITagToken where TTag: ITag
{
    /// <summary>
    /// プリミティブコンストラクタ
    /// </summary>
    /// <param name="stringSegment"></param>
    protected TagToken(StringSegment stringSegment,TTag tag, TValue1 value1,TValue2 value2) {
        StringSegment = stringSegment;
        Tag=tag;
        // Both values are stored as given; nothing here checks them against the segment text.
        Value1 = value1;
        Value2=value2;
    }

    public TValue1 Value1 { get; }
    public TValue2 Value2 { get; }
    public ITag Tag { get; }

    /// <summary>
    /// 実データへの参照
    /// </summary>
    public StringSegment StringSegment { get; }
}
