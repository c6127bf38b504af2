/*
 * Compares against another object with a supplied non-generic IComparer and returns an int whose
 * sign gives the order.
 */
using System.Collections;

namespace UniRx
{
    public interface IStructuralComparable
    {
        int CompareTo(object other, IComparer comparer);
    }
}
