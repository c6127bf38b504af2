/*
 * Derives a trait type from a trait ID, and turns a character's inherited trait slots, given as
 * slot objects or as a slot-to-trait map, into a list indexed by slot ID minus one. Gaps and empty
 * slots hold 0, the same value as InvalidTraitID.
 */
namespace Landetix.Model.Character.Trait
{
	using System.Collections.Generic;

	using UnityEngine;

	public static class TraitUtil
	{
		public const uint InvalidTraitID = 0U;

		public static TraitType GetTraitTypeByTraitID(uint traitID)
		{
			// Keeps the digits in the ten-million and hundred-million places: 1234567890 %
			// 1000000000 = 234567890, then / 10000000 = 23, which is cast to TraitType.
			return (TraitType)(int)(traitID % 1000000000U / 10000000U);
		}

		/// <summary>
		/// InheritedTraitSlotから特性IDリストを取得する.
		/// SlotIDに歯抜けがある場合は0を詰める.
		/// </summary>
		public static List<uint> GetInheritedTraitIDsByInheritedTraitSlots(IInheritedTraitSlot[] slots)
		{
			if (slots == null || slots.Length == 0)
			{
				return new List<uint>();
			}

			var slotIDToTraitIDMap = new Dictionary<uint, uint?>();
			uint maxSlotID = 0;

			foreach (var slot in slots)
			{
				// Dictionary.Add throws ArgumentException when two slots share a SlotID.
				slotIDToTraitIDMap.Add(slot.SlotID, slot.TraitID);
				maxSlotID = (uint)Mathf.Max((int)maxSlotID, (int)slot.SlotID);
			}

			var inheritedTraitIDFiller = new uint[maxSlotID];
			var inheritedTraitIDs = new List<uint>(inheritedTraitIDFiller);

			// Slot 0 never gets a position. Slots {1→7, 3→9} give [7, 0, 9], and a slot whose
			// TraitID is null also yields 0.
			for (uint i = 1; i <= maxSlotID; i++)
			{
				if (slotIDToTraitIDMap.ContainsKey(i) && slotIDToTraitIDMap[i] != null)
				{
					inheritedTraitIDs[(int)i - 1] = slotIDToTraitIDMap[i].Value;
				}
				else
				{
					inheritedTraitIDs[(int)i - 1] = 0U;
				}
			}

			return inheritedTraitIDs;
		}

		/// <summary>
		/// slotの特性IDの辞書から特性IDリストを取得する.
		/// SlotIDに歯抜けがある場合にも対応.
		/// </summary>
		public static List<uint> GetInheritedTraitIDsByInheritedTraits(IDictionary<uint, uint> inheritedTraits)
		{
			if (inheritedTraits == null || inheritedTraits.Count == 0)
			{
				return new List<uint>();
			}

			// MaxSlotIDを算出
			uint maxSlotID = 0;

			foreach (var slotID in inheritedTraits.Keys)
			{
				maxSlotID = (uint)Mathf.Max((int)maxSlotID, (int)slotID);
			}

			var inheritedTraitIDFiller = new uint[maxSlotID];
			var inheritedTraitIDs = new List<uint>(inheritedTraitIDFiller);

			// Same fill as above: {2→8} gives [0, 8], and a map whose only key is 0 gives an empty
			// list.
			for (uint i = 1; i <= maxSlotID; i++)
			{
				if (inheritedTraits.ContainsKey(i))
				{
					inheritedTraitIDs[(int)i - 1] = inheritedTraits[i];
				}
				else
				{
					inheritedTraitIDs[(int)i - 1] = 0U;
				}
			}

			return inheritedTraitIDs;
		}
	}
}
