/*
 * Item master iterator that can also move backward and reset to either end.
 */
using System.Collections;
using System.Collections.Generic;

namespace Landetix.Model.Inventory
{
	public interface IItemDataIterator : IEnumerator<IItem>
	{
		bool MovePrev();

		void ResetToFirst();
		
		void ResetToLast();
	}
}
