using Cydevex.Extensions.Collections.ObjectModel;

namespace Cydevex.Extensions.Text.Tags;

/// <summary>
/// Represents a group of tags with a common theme.
/// </summary>
/// <param name="Group">The name of the tag group.</param>
/// <param name="Items">The tags in the group.</param>
public sealed record TagGroup(string Group, IReadonlyObservableList<ITag> Items);
