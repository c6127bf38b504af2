/*
 * Supplies comparers for sorting friend list grid items by rank or by last play time, in ascending
 * or descending order. Each comparer is a DefaultComparer that applies one property comparison and
 * falls back to an optional tiebreaker comparer when the property values are equal. The
 * constructor registers all four sort type and order pairs with no tiebreaker. Assigning
 * LastComparer replaces all four pairs with new comparers that use it.
 */
using System;
using Landetix.GameComponent.Friend;
using System.Collections.Generic;
using Landetix.Model.Character;
using Landetix.GameComponent.Common.UI;

namespace Landetix.Model.Friend
{
	public class FriendComparer
	{
		
		/// <summary>
		/// Keyed first by sort type and then by order; only Rank and LastPlay, each with Asc and
		/// Desc, are ever registered.
		/// </summary>
		IDictionary <FriendSortType, IDictionary<Order, IComparer<IScrollableGridContent>>> sortingFunctions;

		IComparer <IScrollableGridContent> lastComparer;
		
		public IComparer<IScrollableGridContent> LastComparer
		{
			get 
			{
				return lastComparer;
			}
			// Builds new comparer objects rather than changing the existing ones, so a comparer
			// obtained from GetComparer before this assignment keeps its old tiebreaker.
			set 
			{
				lastComparer = value;
				
				sortingFunctions[FriendSortType.Rank][Order.Asc] = new DefaultComparer(
												  new RankAscComparer(), lastComparer);
							
				sortingFunctions[FriendSortType.Rank][Order.Desc] = new DefaultComparer(
												  new RankDescComparer(), lastComparer);

				
				sortingFunctions[FriendSortType.LastPlay][Order.Asc] = new DefaultComparer(
												  new LastPlayAscComparer(),  lastComparer);
				
				sortingFunctions[FriendSortType.LastPlay][Order.Desc] = new DefaultComparer(
												  new LastPlayDescComparer(), lastComparer);
			}
		}
		
		public FriendComparer ()
		{
			this.sortingFunctions = new SortedList<FriendSortType, IDictionary<Order, IComparer<IScrollableGridContent>>>();
			
			sortingFunctions[FriendSortType.Rank] = 
				new Dictionary<Order, IComparer<IScrollableGridContent>>(); 
			
			sortingFunctions[FriendSortType.LastPlay] = 
				new Dictionary<Order, IComparer<IScrollableGridContent>>(); 
			
			
			
			
			
			sortingFunctions[FriendSortType.Rank][Order.Asc] = new DefaultComparer(
												  new RankAscComparer(), null);
			
			sortingFunctions[FriendSortType.Rank][Order.Desc] = new DefaultComparer(
												  new RankDescComparer(), null);

			
			sortingFunctions[FriendSortType.LastPlay][Order.Asc] = new DefaultComparer(
												  new LastPlayAscComparer(),  null );
			
			sortingFunctions[FriendSortType.LastPlay][Order.Desc] = new DefaultComparer(
												  new LastPlayDescComparer(), null);
		}
		
		/// <summary>
		/// The indexers throw KeyNotFoundException for a sort type or order pair that is not
		/// registered here.
		/// </summary>
		public IComparer<IScrollableGridContent> GetComparer(FriendSortType sortType, Order order)
		{
			return sortingFunctions[sortType][order];
		}

		
		
	
		/// <summary>
		/// Wraps a property comparer and an optional tiebreaker into one IComparer over grid
		/// content.
		/// </summary>
		public class DefaultComparer : IComparer<IScrollableGridContent>
		{
			IComparer<FriendListGridContent> propertyComparer;

			protected IComparer<IScrollableGridContent> lastComparer;

			public DefaultComparer(IComparer<FriendListGridContent> propertyComparer, IComparer<IScrollableGridContent> lastComparer)
			{
				this.propertyComparer = propertyComparer;
				// A null argument leaves the field at its default of null, which Compare treats as
				// having no tiebreaker.
				if (lastComparer != null)
				{
					this.lastComparer     = lastComparer;
				}
			}
					
			public int Compare(IScrollableGridContent a, IScrollableGridContent b)
			{
				int comparison = 0;
				
				// Both items must be FriendListGridContent; any other IScrollableGridContent makes
				// these casts throw InvalidCastException.
				FriendListGridContent friendModelA = (FriendListGridContent)a;
				FriendListGridContent friendModelB = (FriendListGridContent)b;
				
				comparison = propertyComparer.Compare(friendModelA,friendModelB);
				
				if (comparison != 0)
				{
					return comparison;
				}
				
				// The tiebreaker is used only when the property comparer reports equality; without
				// one, equal items compare as 0.
				if (lastComparer != null)
				{
					return lastComparer.Compare(friendModelA, friendModelB);
				}
				
				return comparison;
			}
		}
				
			public class RankAscComparer: IComparer<FriendListGridContent>
			{
				public RankAscComparer()
				{
				}
				
				public int Compare(FriendListGridContent a, FriendListGridContent b)
				{
					return a.FriendCellModel.Rank.CompareTo(b.FriendCellModel.Rank);
				}
			}
			
			/// <summary>
			/// Passing the arguments in swapped order makes the comparison run in reverse. For
			/// example, with ranks 5 and 3, 3.CompareTo(5) is negative, so the item with rank 5
			/// sorts first.
			/// </summary>
			public class RankDescComparer: IComparer<FriendListGridContent>
			{
				public RankDescComparer()
				{
				}
				
				public int Compare(FriendListGridContent a, FriendListGridContent b)
				{
					return b.FriendCellModel.Rank.CompareTo(a.FriendCellModel.Rank);
				}
			}
			
						
			public class LastPlayAscComparer: IComparer<FriendListGridContent>
			{
				public LastPlayAscComparer()
				{
				}
				
				public int Compare(FriendListGridContent a, FriendListGridContent b)
				{
					return b.FriendCellModel.LastPlayTime.CompareTo(a.FriendCellModel.LastPlayTime);
				}
			}
			
			public class LastPlayDescComparer: IComparer<FriendListGridContent>
			{
				public LastPlayDescComparer()
				{
				}
				
				public int Compare(FriendListGridContent a, FriendListGridContent b)
				{
					return a.FriendCellModel.LastPlayTime.CompareTo(b.FriendCellModel.LastPlayTime);
				}
			}
	}
}
