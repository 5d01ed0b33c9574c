/*
 * Declares a converter that takes a walker state and returns the resulting state, which the
 * converter passes back to its caller.
 */
using DocumentFormat.OpenXml;

namespace Cydevex.Documents.Docx.Infrastructure;

public interface IDocxConverter<TState>
    where TState : IWalkerState
{
    TState Convert(TState initialState);
}


public interface IWalkerState
{
    Stack<OpenXmlElement> Stack { get; }
    /// <summary>
    /// Each entry pairs a parent element with one of its child elements.
    /// </summary>
    Stack<(OpenXmlElement parent, OpenXmlElement child)> LeaveStack { get; }
}
