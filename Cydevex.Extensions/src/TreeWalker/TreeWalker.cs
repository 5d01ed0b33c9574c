/*
 * Walks a tree depth first without recursion: Start seeds the state's stack with the root and pops
 * one element per step until it is empty. The action's OnEnter supplies each element's children,
 * and a childless element gets OnLeave at once. Parents are then left bottom-up once their last
 * child finishes, tracked by memos on a second stack.
 */
using System.Linq;

namespace Cydevex.Extensions.TreeWalker;

public sealed record WalkerLeaveMemo<TElement>(TElement LastChild, TElement Parent);

public static class TreeWalker<TElement, TState, TAction>
    where TState : IWalkerState<TElement>
    where TAction : IWalkerAction<TElement, TState>
{
    public static TState Start(TElement root, TState initialState, TAction action)
    {
        var state = initialState;

        state.Stack.Push(root);
        while (state.Stack.Count > 0)
        {
            Do(state, action);
        }

        return state;
    }

    private static void Do(TState state, TAction action)
    {
        var top = state.Stack.Pop();

        // Materialised because the children are both tested for emptiness and indexed.
        var children = action.OnEnter(top, state).ToArray();
        if (children.Any())
        {
            OnChildrenAdded(top, children, state);
            return;
        }

        action.OnLeave(top, state);
        ExecuteLeave(top, state, action);
    }

    private static void OnChildrenAdded(TElement element, TElement[] children, TState state)
    {
        var lastChild = children[^1];
        state.LeaveStack.Push(new WalkerLeaveMemo<TElement>(lastChild, element));

        // Pushing in reverse makes the first child pop first, keeping the children's order.
        for (var i = children.Length - 1; i >= 0; i--)
        {
            state.Stack.Push(children[i]);
        }
    }

    private static void ExecuteLeave(TElement element, TState state, TAction action)
    {
        var current = element;

        while (state.LeaveStack.Count > 0)
        {
            var (lastChild, parent) = state.LeaveStack.Peek();

            // E.g. root A with children B, C: leaving leaf B stops at memo (C, A), but leaving C
            // matches it, so A is left next.
            var isLastChild = typeof(TElement).IsValueType
                ? current!.Equals(lastChild)
                : object.ReferenceEquals(current, lastChild);
            if (!isLastChild)
                break;

            state.LeaveStack.Pop();
            action.OnLeave(parent, state);

            current = parent;
        }
    }
}
