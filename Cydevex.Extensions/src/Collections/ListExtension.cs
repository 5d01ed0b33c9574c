/*
 * Adds reordering and neighbor-navigation helpers to IList<T>. Move and the
 * MoveItemUp/MoveItemDown overloads shift one element by removing and reinserting it. The
 * HasNext/HasPrevious and Next/Previous pairs turn an int or Index into an offset against the
 * current Count, then test or step one position from it. The int overloads wrap their argument
 * with Index.FromStart and delegate to the Index versions.
 */
using System.Collections.ObjectModel;

namespace Cydevex.Extensions.Collections
{
    public static class ListExtension
    {
        public static void Move<T>(this IList<T> list, int oldIndex, int newIndex)
        {
            // ObservableCollection<T> uses its own Move, so observers receive a single move
            // notification instead of a remove and an add.
            if (list is ObservableCollection<T> oc)
            {
                oc.Move(oldIndex, newIndex);
                return;
            }
            
            // newIndex applies after removal: [a,b,c] with Move(0,2) becomes [b,c] and then
            // [b,c,a].
            var item = list[oldIndex];
            list.RemoveAt(oldIndex);
            list.Insert(newIndex, item);
        }

        public static void MoveItemUp<T>(this IList<T> list, int selectedIndex)
        {
            if (selectedIndex <= 0) return;
            int oldIndex = selectedIndex;
            int newIndex = selectedIndex - 1;
            var item = list[oldIndex];
            list.RemoveAt(oldIndex);
            list.Insert(newIndex, item);
        }

        public static void MoveItemDown<T>(this IList<T> list, int selectedIndex) 
        {
            if (selectedIndex < 0 || selectedIndex + 1 >= list.Count) return;
            var old = selectedIndex;
            var new_ = selectedIndex + 1;
            var item = list[old];
            list.RemoveAt(old);
            list.Insert(new_, item);
        }

        public static void MoveItemUp<T>(this IList<T> list, T selectedItem)
        {
            // An item not in the list yields -1, which the selectedIndex <= 0 guard turns into a
            // no-op.
            var i = list.IndexOf(selectedItem);
            MoveItemUp(list, i);
        }

        public static void MoveItemDown<T>(this IList<T> list, T selectedItem)
        {
            var i = list.IndexOf(selectedItem);
            MoveItemDown(list, i);
        }

        
        public static bool HasNext<T>(this IList<T> list, int index) =>
            HasNext(list, Index.FromStart(index));

        public static bool HasPrevious<T>(this IList<T> list, int index) =>
            HasPrevious(list, Index.FromStart(index));

        public static bool HasNext<T>(this IList<T> list, Index index) 
        {
            // For Count 3, index 2 gives 3, so there is no next; ^3 gives 1, so there is.
            var i = index.GetOffset(list.Count) + 1;
            return i < 0 ? false :
                i < list.Count ? true : false;
        }

        public static bool HasPrevious<T>(this IList<T> list, Index index) 
        {
            var i = index.GetOffset(list.Count) - 1;
            return i < 0 ? false :
                i < list.Count ? true : false;
        }

        public static int Next<T>(this IList<T> list, int index) => Next(list, Index.FromStart(index)).GetOffset(list.Count);
        public static int Previous<T>(this IList<T> list, int index) => Previous(list, Index.FromStart(index)).GetOffset(list.Count);
        public static Index Next<T>(this IList<T> list, Index index) 
        {
            // Stepping past the end returns ^1, so for Count 3 the int overload Next(2) yields 2.
            var n = Index.FromStart(index.GetOffset(list.Count) + 1);
            var i = n.GetOffset(list.Count);
            return i < 0 ? 0 :
                i < list.Count ? i :
                Index.FromEnd(1);
        }

        public static Index Previous<T>(this IList<T> list, Index index) 
        {
            var n = Index.FromStart(index.GetOffset(list.Count) - 1);
            var i = n.GetOffset(list.Count);
            return i < 0 ? 0 :
                i < list.Count ? i :
                Index.FromEnd(1);
        }
    }
}
