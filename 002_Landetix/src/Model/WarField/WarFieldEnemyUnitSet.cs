/*
 * Holds the enemy units set up for a war field. Each unit maps byte slot IDs to an enemy ID, a
 * level and an optional variation. That map is either passed in or filled from the unit's master
 * entry EnemyMap. Slot IDs are kept in ascending order, so callers can walk the slots in a fixed
 * order and look up each enemy or level by slot.
 */
using System.Collections.Generic;
using System;
using Landetix.Dao.MasterData;

namespace Landetix.Model.WarField
{
	public class WarFieldEnemyUnitSet
	{
		public WarFieldEnemyUnitSet(List<ContentEnemyUnit> contents)
		{
			Contents = contents;

		}

		public List<ContentEnemyUnit> Contents { get; private set; }
		
		public class ContentEnemy
		{
			public ContentEnemy(uint id, uint lv, IWarFieldEnemyVariation variation = null)
			{
				ID = id;
				Lv = lv;
				Variation = variation;

			}

			public uint ID { get; private set;}
			public uint Lv { get; private set;}
			public IWarFieldEnemyVariation Variation { get; private set;}
			
		}

		public class ContentEnemyUnit
		{
			public ContentEnemyUnit(byte unitID, WarFieldEnemyUnitMasterEntry enemyUnitMaster, bool isMainUnit, uint initialAreaID, uint? spawnRound, Dictionary<byte, ContentEnemy> contentEnemyBySlotID)
			{
				UnitID = unitID;
				EnemyUnitMaster = enemyUnitMaster;
				IsMainUnit = isMainUnit;
				InitialAreaID = initialAreaID;
				SpawnRound = spawnRound;

				// A null map means the unit uses its master layout: every EnemyMap pair becomes an
				// enemy with the same ID and level and no variation.
				if (contentEnemyBySlotID == null)
				{
					contentEnemyBySlotID = new Dictionary<byte, ContentEnemy>();
					foreach(var pair in enemyUnitMaster.EnemyMap){
						var contentEnemy = new ContentEnemy(pair.Value.ID, pair.Value.Lv, null);
						contentEnemyBySlotID.Add(pair.Key, contentEnemy);
					}
				}
				// SlotIDs is a sorted snapshot of the keys taken here; for example, keys 5, 1, 3
				// give [1, 3, 5]. Entries added to the map later do not appear in it.
				SlotIDs = new List<byte>(contentEnemyBySlotID.Keys);
				SlotIDs.Sort( (byte a, byte b) => a.CompareTo(b));
				// The map is stored by reference, so the caller's dictionary and this unit share
				// the same entries.
				this.contentEnemyBySlotID = contentEnemyBySlotID;
			}


			public byte UnitID { get; private set; }
			public WarFieldEnemyUnitMasterEntry EnemyUnitMaster { get; private set; }
			public bool IsMainUnit { get; private set; }
			public uint InitialAreaID { get; private set; }
			public uint? SpawnRound { get; private set; }
			public List<byte> SlotIDs { get; private set; }

			private Dictionary<byte, ContentEnemy> contentEnemyBySlotID;

			/// <summary>
			/// A slot with no enemy yields level 0 rather than throwing; GetEnemy returns null in
			/// the same case.
			/// </summary>
			public uint GetLv(byte slotID)
			{
				if (contentEnemyBySlotID.ContainsKey(slotID))
				{
					return contentEnemyBySlotID[slotID].Lv;
				}
				else
				{
					return 0;
				}
			}

			public ContentEnemy GetEnemy(byte slotID)
			{
				if (contentEnemyBySlotID.ContainsKey(slotID))
				{
					return contentEnemyBySlotID[slotID];
				}
				else
				{
					return null;
				}
			}
		}
	}
}
