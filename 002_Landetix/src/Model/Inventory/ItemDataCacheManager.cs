/*
 * Resolves item data by element ID, first searching itemDataList and otherwise asking the subclass
 * factory; subclasses also supply an iterator over item data.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.Model.Inventory {
	public abstract class ItemDataCacheManager : IItemDataManager{

		private List<IItem> itemDataList = new List<IItem>();

		protected ItemDataCacheManager() {}

		public virtual IItem GetItemDataInstance(uint elementID) {
			IItem item = itemDataList.Find(
				delegate(IItem cached) {
					return cached.ElementID == elementID;
				}
			);

			if( item == null ) {
				item = CreateItemDataInstance(elementID);
				// When the factory returns null, a warning is logged and null goes back to the
				// caller.
				if( item == null ) {
					Debug.LogWarning("failed to get item data of type " + GetType().Name + " and id " + elementID);
					return null;
				}
			}
			return item;
		}

		protected abstract IItem CreateItemDataInstance(uint elementID);
		public abstract IItemDataIterator GetItemDataIterator();
	}
}
