namespace Cydevex.Documents.NCX;

/// <summary>
/// navMap の子要素を表します。
/// </summary>
public interface INavMapItem;

/// <summary>
/// navPoint の子要素を表します。
/// </summary>
public interface INavPointItem;

/// <summary>
/// pageList の子要素を表します。
/// </summary>
public interface IPageListItem;

/// <summary>
/// pageTarget の子要素を表します。
/// </summary>
public interface IPageTargetItem;

/// <summary>
/// navList の子要素を表します。
/// </summary>
public interface INavListItem;

/// <summary>
/// navTarget の子要素を表します。
/// </summary>
public interface INavTargetItem;
