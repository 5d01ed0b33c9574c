/*
 * List contract for batch add, insert and remove, and for moving items by index or by value; T is
 * contravariant because it only appears as input.
 */
namespace Cydevex.Extensions.Collections;

public interface IRichList<in T>
{
    #region List追加機能

    void AddRange(params T[] item);

    void InsertRange(int index, params T[] item);

    void RemoveRange(int index, int count);

    void RemoveRange(params T[] items);
    
    #endregion

    #region List移動

    void Move(int oldIndex, int newIndex);

    void Move(T item, int newIndex);
    #endregion
}
