namespace Cydevex.Documents.SMIL;

/// <summary>
/// Child of a seq (or of the body, which is read as a seq).
/// </summary>
public interface ISmilSequenceItem : ISmilItem;

/// <summary>
/// Child of a par.
/// </summary>
public interface ISmilParallelItem : ISmilItem;

/// <summary>
/// Region held by a layout: a region element or the text of a CSS layout.
/// </summary>
public interface IRegion;
