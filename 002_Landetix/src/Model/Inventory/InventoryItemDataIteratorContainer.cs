/*
 * Chains several item iterators into one, walking them in the order they were added. position
 * indexes the current child iterator; stepping forward or backward asks that child to move and,
 * when it cannot, passes to the neighbouring child. Reset, ResetToFirst, ResetToLast and Dispose
 * are forwarded to every child.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.Model.Inventory
{
    public class InventoryItemDataIteratorContainer : IItemDataIterator
    {
        private List<IItemDataIterator> iterators;
        /// <summary>
        /// -1 means before the first child; a value equal to the child count means past the last.
        /// </summary>
        int position = -1;

        public InventoryItemDataIteratorContainer()
        {
            iterators = new List<IItemDataIterator>();
        }

        // Gain support regardless System.Collection.IEnumerator or IEnumerator<T>
        Object IEnumerator.Current { get { return Current; }}

        //追加
        public void Add(IItemDataIterator iterator)
        {
            iterators.Add(iterator);
        }

        //メソッド
        public bool MovePrev()
        {
            if (position < 0) {
                return false;
            }
            if (iterators.Count <= position) {
                position = iterators.Count - 1;
            }

            IItemDataIterator currentIte = iterators [position];
            // The child reached by stepping back is asked to MovePrev from whatever position it
            // already holds; it is not moved to its last entry first.
            while (!currentIte.MovePrev()) {
                position--;
                if (position < 0) {
                    break;
                }
                currentIte = iterators [position];
            }

            return 0 <= position;
        }

        public bool MoveNext()
        {
            if (position < 0) {
                position = 0;
            }
            if (iterators.Count <= position) {
                return false;
            }

            IItemDataIterator currentIte = iterators[position];
            // Example: children holding [a, b] and [c] after Reset: MoveNext gives a, then b; the
            // third call fails on the first child, moves to the second and gives c; the fourth
            // runs past the end and returns false.
            while (!currentIte.MoveNext()) {
                position++;
                if (iterators.Count <= position) {
                    break;
                }
                currentIte = iterators[position];
            }

            return position < iterators.Count;
        }

        public void ResetToFirst() {
            iterators.ForEach (delegate(IItemDataIterator iterator) {
                iterator.ResetToFirst();
            });
            position = 0;
        }

        public void ResetToLast() {
            iterators.ForEach (delegate(IItemDataIterator iterator) {
                iterator.ResetToLast();
            });
            position = iterators.Count - 1;
        }

        public void Reset()
        {
            iterators.ForEach (delegate(IItemDataIterator iterator) {
                iterator.Reset();
            });
            position = -1;
        }

        public void Dispose()
        {
            iterators.ForEach (delegate(IItemDataIterator iterator) {
                iterator.Dispose ();
            });
        }

        //プロパティ
        public IItem Current
        {
            get {
                if (position < 0 || iterators.Count <= position) {
                    return null;
                }
                return iterators[position].Current;
            }
        }
    }
}
