using System;


using Landetix.Model.Battle;

using TeldaRel.Transaction;
using Landetix.Dao.MasterData;

namespace Landetix.Model.Character.Trait
{
	// 状態異常ID
	public enum AbnormalStateID
	{
		/// <summary>
		/// Starts at 1. Later states number up from it.
		/// </summary>
		Panic = 1, // 混乱
		Palalysis, // 麻痺
		Sleep, // 睡眠
		Poision, // 毒
		Weak, // 衰弱
		Seal, // 封印
		// No state: the buff icons' and the status logs' placeholders.
		none = 0,
		InvalidID = -1,
	}

	//Abnormal state ID |
	public static class AbnormalStateIDUtil
	{
		#region constant
		/// <summary>
		/// Min and max bound the name cache; they must stay equal to the first and last
		/// AbnormalStateID members.
		/// </summary>
		public const AbnormalStateID AbnormalStateIDMin = AbnormalStateID.Panic;
		public const AbnormalStateID AbnormalStateIDMax = AbnormalStateID.Seal;
		#endregion

		#region static
		/// <summary>
		/// One cached name per state, filled lazily on first lookup.
		/// </summary>
		private static string[] abnormalStateName = new string[(int) AbnormalStateIDMax - (int) AbnormalStateIDMin + 1];
		#endregion

		#region method
		public static bool IsValidAbnormalStateID(AbnormalStateID stateID)
		{
			// none and InvalidID are placeholders, not states.
			return Enum.IsDefined(typeof(AbnormalStateID), stateID) && stateID >= AbnormalStateIDMin;
		}

		/// <summary>
		/// Flags are one bit per state ID, e.g. Palalysis (2) sets bit 2, giving 4. IDs must stay below
		/// 32 to fit a uint.
		/// </summary>
		public static uint AddAbnormalStateID(AbnormalStateID stateID, uint currentFlags)
		{
			uint bitmask = 1u << (int)stateID;
			currentFlags |= bitmask;
			return currentFlags;
		}
	
		public static uint ClearAbnormalStateID(AbnormalStateID stateID, uint currentFlags)
		{
			uint bitmask = 1u << (int)stateID;
			currentFlags &= ~bitmask;
			return currentFlags;
		}

		public static bool DoseExistAbnormalStateID(AbnormalStateID stateID, uint currentFlags)
		{
			uint bitmask = 1u << (int)stateID;
			return (currentFlags & bitmask) != 0;
		}

		/// <summary>
		/// Undefined IDs return an empty string. A valid ID's name is read from master data once
		/// and then served from the cache.
		/// </summary>
		public static string GetAbnormalStateName(AbnormalStateID stateID)
		{
			if(IsValidAbnormalStateID(stateID))
			{
				uint id = (uint)stateID - (uint)AbnormalStateIDMin;	// the IDs start at 1, the index at 0
				if(abnormalStateName[id] == null)
				{
					AbnormalStateModel model = AbnormalStateModelBuilder.BuildByAbnormalStateID(stateID);	
					abnormalStateName[id] = String.Copy(model.Name);
				}
				return abnormalStateName[id];
			}
			return String.Empty;
		}
		#endregion
	}

	public static class AbnormalStateModelBuilder
	{
		#region method
		public static AbnormalStateModel BuildByAbnormalStateID(AbnormalStateID stateID)
		{
			return BuildByAbnormalStateID((uint)stateID);
		}

		/// <summary>
		/// Throws if the master table is not loaded. An unknown ID falls back to the table's
		/// invalid-data entry, and only if that is missing too does it throw.
		/// </summary>
		public static AbnormalStateModel BuildByAbnormalStateID(uint id)
		{
			AbnormalStateMaster dao = HeapManager.Get(typeof(AbnormalStateMaster).ToString()) as AbnormalStateMaster;
			if(dao == null)
			{
				throw new Exception("failed to get AbnormalStateMasterDao in HeapManager");
			}

			AbnormalStateMasterEntry entry = dao.GetEntry(id.ToString()) as AbnormalStateMasterEntry;
			if(entry == null)
			{
				entry = dao.GetInvalidDataEntry();
				if(entry == null)
				{
					throw new Exception("failed to find invalid AbnormalStateMasterEntry");
				}
			}
			return new AbnormalStateModel(entry);
		}
		#endregion
	}
}
