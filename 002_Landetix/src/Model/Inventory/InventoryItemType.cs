/*
 * Defines a fixed set of inventory item kinds, each identified by a numeric type ID, a master-data
 * table name and an element ID. An element ID of uint.MaxValue acts as a wildcard that matches any
 * element of that table. Incoming item descriptions are mapped to one of the shared static
 * instances by searching TypeList in order. The descriptions come either as a table name plus
 * element ID, or as a transaction item type plus value. Equality and == compare type ID and
 * element ID rather than references, and a separate iterator steps forward and backward through
 * TypeList by index.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


namespace Landetix.Model.Inventory
{
	public class InventoryItemType{
	
        /// <summary>
        /// Arguments are the type ID, the master-data table name and the element ID within that
        /// table. Convert only matches entries that also appear in TypeList, so Honor is never
        /// returned by it.
        /// </summary>
        public static readonly InventoryItemType Gem = new InventoryItemType(101, "CurrencyMaster", 1);
		public static readonly InventoryItemType Gold = new InventoryItemType(102, "CurrencyMaster", 2);
		public static readonly InventoryItemType Money = new InventoryItemType(103, "CurrencyMaster", 3);
		public static readonly InventoryItemType Stamina = new InventoryItemType(104, "CurrencyMaster", 4);
		public static readonly InventoryItemType Material = new InventoryItemType(106, "CurrencyMaster", 6);
		public static readonly InventoryItemType Honor = new InventoryItemType(107, "CurrencyMaster", 7);
		public static readonly InventoryItemType BattlePower = new InventoryItemType(108, "CurrencyMaster", 8);


        public static readonly InventoryItemType SoldierCapacity = new InventoryItemType(201, "CapacityMaster", 1);
		public static readonly InventoryItemType ItemCapacity = new InventoryItemType(202, "CapacityMaster", 2);
		public static readonly InventoryItemType StaminaCapacity = new InventoryItemType(203, "CapacityMaster", 3);
		
        /// <summary>
        /// uint.MaxValue as the element ID makes this entry a wildcard: it matches any element of
        /// its table, both in Convert and in Equals.
        /// </summary>
        public static readonly InventoryItemType EvolutionMaterial = new InventoryItemType(401, "EvolutionMaterialMaster", uint.MaxValue);
        public static readonly InventoryItemType LimitBreakMaterial = new InventoryItemType(402, "LimitBreakMaterialMaster", uint.MaxValue);

        public static readonly InventoryItemType Character = new InventoryItemType(501, "CharacterMaster", uint.MaxValue);
		
		public static readonly InventoryItemType ConsumptionItem = new InventoryItemType(601, "ConsumptionItemMaster", uint.MaxValue);
        /// <summary>
        /// These specific ConsumptionItemMaster entries come before the ConsumptionItem wildcard in
        /// TypeList. So Convert("ConsumptionItemMaster", 4) returns BattlePowerRecoverItem3, while
        /// element 42 falls through to ConsumptionItem.
        /// </summary>
        public static readonly InventoryItemType BattlePowerRecoverItem1 = new InventoryItemType(603, "ConsumptionItemMaster", 3);
        public static readonly InventoryItemType BattlePowerRecoverItem3 = new InventoryItemType(604, "ConsumptionItemMaster", 4);

        public static readonly InventoryItemType Trophy = new InventoryItemType(701, "TrophyMaster", uint.MaxValue);

        public static readonly InventoryItemType WarFieldTicket = new InventoryItemType(801, "ConsumptionItemMaster", 5);
        public static readonly InventoryItemType GachaTicket3 = new InventoryItemType(903, "ConsumptionItemMaster", 903);
        public static readonly InventoryItemType GachaTicket4 = new InventoryItemType(904, "ConsumptionItemMaster", 904);
        public static readonly InventoryItemType GachaTicket5 = new InventoryItemType(905, "ConsumptionItemMaster", 905);
        public static readonly InventoryItemType GachaTicket6 = new InventoryItemType(906, "ConsumptionItemMaster", 906);
        public static readonly InventoryItemType GachaTicket7 = new InventoryItemType(907, "ConsumptionItemMaster", 907);

        public static readonly InventoryItemType TimeLimitedGachaTicket = new InventoryItemType(910, "GachaTicketMaster", uint.MaxValue);
        public static readonly InventoryItemType BoxGachaTicket = new InventoryItemType(1003, "GachaTicketMaster", 1003);
        public static readonly InventoryItemType BoxGachaTicket_2nd = new InventoryItemType(1005, "GachaTicketMaster", 1005);

        /// <summary>
        /// RecoverEmptyLife and ExtendRound share type ID 1001 and differ only by element ID, so ==
        /// keeps them apart (1 versus 2). None of the PseudoItem entries are in TypeList, so
        /// Convert never yields them.
        /// </summary>
        public static readonly InventoryItemType RecoverEmptyLife = new InventoryItemType(1001, "PseudoItem", 1);
        public static readonly InventoryItemType ExtendRound = new InventoryItemType(1001, "PseudoItem", 2);
        public static readonly InventoryItemType PvpPoint = new InventoryItemType(1002, "PseudoItem", 1);

		public static readonly InventoryItemType TraitBook = new InventoryItemType(1101, "TraitBookMaster", uint.MaxValue);

        public static readonly InventoryItemType CompositeProduct = new InventoryItemType(2001, "PseudoItem", 1);

        /// <summary>
        /// Search order for Convert and walk order for InventoryItemTypeIterator. Wildcard entries
        /// sit after the specific entries of the same table, so Array.Find reaches the specific
        /// ones first.
        /// </summary>
        public static readonly InventoryItemType[] TypeList = {
			Gold,
			EvolutionMaterial,
			LimitBreakMaterial,
			Material,
			Money,
			Gem,
			Character,
			SoldierCapacity,
			ItemCapacity,
			StaminaCapacity,
			Stamina,
            BattlePower,
            BattlePowerRecoverItem1,
            BattlePowerRecoverItem3,
			Trophy,
            WarFieldTicket,
            GachaTicket3,
            GachaTicket4,
            GachaTicket5,
            GachaTicket6,
            GachaTicket7,
			ConsumptionItem,
			TraitBook,
            BoxGachaTicket,
            BoxGachaTicket_2nd,
            TimeLimitedGachaTicket,
        };

		/// <summary>
		/// Returns the first TypeList entry whose table name matches exactly and whose element ID
		/// is either the given one or the wildcard. The shared instance is returned, so
		/// ("CharacterMaster", 12) yields Character, whose ElementID is still uint.MaxValue. When
		/// nothing matches it logs and returns null instead of throwing.
		/// </summary>
		public static InventoryItemType Convert(string inMasterDataName, uint inElementID){
			InventoryItemType type = Array.Find(TypeList, n => n.Equals(inMasterDataName, inElementID));
			if(type == null){
				Debug.Log("Can't convert to InventoryItemType. MasterDataName: " + inMasterDataName + " ElementID:" + inElementID);
			}
			return type;
		}

        /// <summary>
        /// Maps a transaction item description onto an item type. In-game items go through the
        /// table-name lookup and can come back null. Virtual currencies are recognised only for the
        /// four currency IDs checked below, and any other currency or item type throws.
        /// </summary>
        public static InventoryItemType Convert(string itemName,uint itemValue,uint itemType){
			switch ((TransactionObject.SakashoItemType)itemType)
			{
			case TransactionObject.SakashoItemType.InGameItem:
				return Convert (itemName, itemValue);
			case TransactionObject.SakashoItemType.VirtualCurrency:
				TransactionObject.CurrencyID cur = (TransactionObject.CurrencyID)itemValue;
				if (cur == TransactionObject.CurrencyID.Gem) {
					return Gem;
				}
				if (cur == TransactionObject.CurrencyID.Gold) {
					return Gold;
				}
				if (cur == TransactionObject.CurrencyID.BoxGachaTicket)
				{
					return BoxGachaTicket;
				}
				if (cur == TransactionObject.CurrencyID.BoxGachaTicket_2nd)
				{
					return BoxGachaTicket_2nd;
				}
				throw new Exception("currency id is invalid:" + cur);
			default:
				throw new Exception("item type is invalid:"+itemType);
			}
		}
		/// <summary>
		/// Uses the same branching as the three-argument Convert. In-game items return itemValue
		/// unchanged, while the four recognised currencies return the element ID of their fixed
		/// item type; for example Gold gives 2 and BoxGachaTicket gives 1003.
		/// </summary>
		public static uint ConvertToElementID(string itemName ,uint itemValue,uint itemType){
			switch ((TransactionObject.SakashoItemType)itemType)
			{
			case TransactionObject.SakashoItemType.InGameItem:
				return itemValue;
			case TransactionObject.SakashoItemType.VirtualCurrency:
				TransactionObject.CurrencyID cur = (TransactionObject.CurrencyID)itemValue;
				if (cur == TransactionObject.CurrencyID.Gem) {
					return Gem.ElementID;
				}
				if (cur == TransactionObject.CurrencyID.Gold) {
					return Gold.ElementID;
				}
				if (cur == TransactionObject.CurrencyID.BoxGachaTicket)
				{
					return BoxGachaTicket.ElementID;
				}
				if (cur == TransactionObject.CurrencyID.BoxGachaTicket_2nd)
				{
					return BoxGachaTicket_2nd.ElementID;
				}
				throw new Exception("currency id is invalid:" + cur);
			default:
				throw new Exception("item type is invalid:"+itemType);
			}
		}

		public readonly uint TypeID;
		public readonly string MasterDataName;
		public readonly uint ElementID;

		/// <summary>
		/// Derives the type ID from the hash of the text "name_elementID", such as
		/// "CharacterMaster_5". The result therefore depends on the runtime's string hashing, and
		/// distinct inputs can hash to the same ID.
		/// </summary>
		public InventoryItemType (string inMasterDataName,  uint inElementID = uint.MaxValue)
			:this((uint)string.Format("{0}_{1}",inMasterDataName,inElementID).GetHashCode(),inMasterDataName,inElementID){
			
		}


		public InventoryItemType (uint inTypeID, string inMasterDataName,  uint inElementID = uint.MaxValue)
		{
			TypeID = inTypeID;
			MasterDataName = inMasterDataName;
			ElementID = inElementID;
		}
		
		
		/// <summary>
		/// Matches when the type IDs are equal and this instance's ElementID is the wildcard or
		/// equals the other's. Only the left-hand ElementID acts as a wildcard. So
		/// Character.Equals(x) holds for any x with type ID 501, while x.Equals(Character) needs
		/// x.ElementID to be uint.MaxValue.
		/// </summary>
		public override bool Equals(System.Object obj)
		{
			if (obj == null)
				return false;
			
			var aType = obj as InventoryItemType;
			if ((System.Object)aType == null)
				return false;
			
            // Return true if the fields match:
            return (TypeID == aType.TypeID) 
                && ((ElementID == uint.MaxValue) || (ElementID == aType.ElementID));
		}
		/// <summary>
		/// Equals the specified inMasterDataName, inElementID.
		/// </summary>
		/// <param name="inMasterDataName">In master data name.</param>
		/// <param name="inElementID">In element I.</param>
		public bool Equals(string inMasterDataName, uint inElementID){
			// Compares by table name rather than TypeID, so instances built with the hashing
			// constructor can still be matched by name.
			return (MasterDataName == inMasterDataName) &&
				EqualsElementType(inElementID);
		}

		/// <summary>
		/// Hashing on TypeID alone stays consistent with Equals, which never returns true for
		/// differing type IDs. A wildcard and its specific elements land in the same bucket.
		/// </summary>
		public override int GetHashCode(){
			return (int)TypeID;
		}
		
		/// <summary>
		/// Orders by type ID, then by element ID, so a wildcard sorts after every specific element
		/// with the same type ID. A null argument gives -1, placing this instance first.
		/// </summary>
		public int CompareTo(InventoryItemType obj){
			if (obj == null) {
				return -1;
			}
			
			int typeCompare = TypeID.CompareTo(obj.TypeID);
			
			if(typeCompare != 0){
				return typeCompare;
			}
			
			return ElementID.CompareTo(obj.ElementID);
		}
		
		/// <summary>
		/// Produces text listing the type ID, table name and element ID.
		/// </summary>
		public override string ToString(){
			return "{ \"ID\":" + 
					TypeID + 
					",\"MasterDataName\",``\"" + 
					MasterDataName + 
					"\",\"ElementID\"," + 
					ElementID + 
					" }"
					;
		}
		
		/// <summary>
		/// Each check uses ==, so it runs through Equals with this instance on the left. This
		/// instance's own ElementID therefore decides whether wildcard matching applies.
		/// </summary>
		public bool IsGachaTicket{
			get{
                if (this == GachaTicket3) { return true; }
                if (this == GachaTicket4) { return true; }
                if (this == GachaTicket5) { return true; }
                if (this == GachaTicket6) { return true; }
                if (this == GachaTicket7) { return true; }
                if (this == TimeLimitedGachaTicket) { return true; }
                if (this == BoxGachaTicket) { return true; }
                if (this == BoxGachaTicket_2nd) { return true; }
                return false;
			}
		}

		private bool EqualsElementType(uint inElementID){
			return (ElementID == uint.MaxValue) || (ElementID == inElementID);
		}
		
		/// <summary>
		/// The reference check covers both-null and same-instance cases. After a single null is
		/// ruled out, the result comes from a.Equals(b), which carries its left-side wildcard rule
		/// into == and !=.
		/// </summary>
		public static bool operator ==(InventoryItemType a, InventoryItemType b){
			// If both are null, or both are same instance, return true.
			if(System.Object.ReferenceEquals(a,b)){
				return true;
			}

			// If one is null, but not both, return false.
			if( ((object)a == null) || ((object)b == null) ){
				return false;
			}

			return a.Equals(b);


		}
		public static bool operator !=(InventoryItemType a, InventoryItemType b){
			return !(a == b);
		}
	}
	
	/// <summary>
	/// Cursor over TypeList by index that moves both ways and never steps past either end. MoveNext
	/// and MovePrev return false at the last and first entry and leave the position unchanged.
	/// </summary>
	public class InventoryItemTypeIterator : IEnumerator{
		int position;
		/// <summary>
		/// Starts at index 0, so Current is the first entry before any MoveNext call, and the first
		/// MoveNext moves to the second.
		/// </summary>
		public InventoryItemTypeIterator () {
			Reset();
		}
		public InventoryItemTypeIterator (InventoryItemType itemType) {
			// Positions at the first entry equal to itemType under ==. With no match the position
			// is -1, Current is null, and MoveNext then moves to index 0.
			position = Array.FindIndex(InventoryItemType.TypeList, n => n == itemType);
		}
		object IEnumerator.Current {
			get {
				return Current;
			}
		}
		public bool MoveNext() {
			if(position >= InventoryItemType.TypeList.Length - 1) {
				return false;
			}
				position++;
			return true;
		}
		public bool MovePrev() {
			if(position <= 0) {
				return false;
			}
			position--;
			return true;
		}
		public void Reset() {
			position = 0;
		}

		public void ResetToFirst(){
			position = 0;
		}

		public void ResetToLast(){
			position = InventoryItemType.TypeList.Length - 1;
		}
		
		public InventoryItemType Current {
			get {
				// Out-of-range positions, such as the -1 start above, give null instead of
				// throwing.
				if ((position < 0) || (position >= InventoryItemType.TypeList.Length)) {
					return null;
				}
				return InventoryItemType.TypeList[position];
			}
		}

		public void Dispose(){}
	}
}
