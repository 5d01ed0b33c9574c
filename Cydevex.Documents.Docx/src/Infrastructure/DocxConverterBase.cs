/*
 * Walks an Open XML tree depth first, driven by the state's Stack. Each popped element gets
 * OnEnter, which may push children. Childless elements get OnLeave at once, while elements with
 * children get OnLeave only after their last child and its descendants have finished.
 */
using DocumentFormat.OpenXml;

namespace Cydevex.Documents.Docx.Infrastructure;

public abstract class DocxConverterBase<T> : IDocxConverter<T> where T : IWalkerState
{
    public virtual T Convert(T initialState)
    {
        var state = initialState;

        // Convert runs until the stack is empty and returns the same state object it was given.
        while (state.Stack.Count > 0)
        {
            Do(state);
        }

        return state;

        void Do(T state)
        {
            var current = state.Stack.Pop();
            var counter = state.Stack.Count;

            OnEnter(current, state);

            if (state.Stack.Count > counter)
            {
                // Picks the first child pushed, which is popped last; the tuple calls it parent.
                // Example: OnEnter(A) pushes C then B, so index 1 yields C and (C, A) is saved.
                var index = state.Stack.Count - counter - 1;
                var parent = state.Stack.ElementAt(index);

                state.LeaveStack.Push((parent, current));
            }
            else
            {
                OnLeave(current, state);

                var before = current;

                // Continuing the example, B's leave finds C on top and stops. C's leave matches,
                // pops (C, A) and leaves A, and the loop repeats up through any further ancestors.
                while (state.LeaveStack.Count > 0)
                {
                    var (parent, control) = state.LeaveStack.Peek();

                    if (ReferenceEquals(before, parent) is false)
                    {
                        break;
                    }

                    state.LeaveStack.Pop();
                    OnLeave(control, state);

                    before = control;
                }
            }
        }
    }

    protected abstract void OnEnter(OpenXmlElement openXmlElement, T walkerState);

    protected abstract void OnLeave(OpenXmlElement openXmlElement, T walkerState);
}
