/*
 * Walks a forest in depth-first pre-order, yielding each element before its children. Roots and
 * children are pushed in reverse so that the first one is popped first: roots A,B, where A has
 * children C,D, give A,C,D,B.
 */
namespace Cydevex.Extensions.Linq;

public static class EnumerableDepthFirstSearchExtension
{
    public static IEnumerable<T> DepthFirstEnumerate<T>(this IEnumerable<T> self, Func<T, IEnumerable<T>> getChild)
    {
        var stack = new Stack<T>();
        foreach (var x in self.Reverse())
        {
            stack.Push(x);
        }

        while (stack.Any())
        {
            var current = stack.Pop();
            yield return current;
            foreach (var child in getChild(current).Reverse())
            {
                stack.Push(child);
            }
        }
    }
}
