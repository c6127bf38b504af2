/*
 * Builds two-way maps between enemy unit IDs and job IDs from enemy unit master rows. Process
 * first gathers every enemy ID across all units and looks them up in one FindAllByIDs call on the
 * heap's WarFieldEnemyMaster. It then walks the units again to record each unit and job pair in
 * both maps. Each call to Process replaces both maps.
 */
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using TeldaRel.Transaction;

namespace Landetix.GameComponent.WarField.Model.Chain
{
	/// <summary>
	/// Maps enemy units to the jobs of the enemies in them, both ways: the units that hold a job,
	/// and the jobs a unit holds.
	/// </summary>
	public class JobIDMappingCreator
	{
		public Dictionary<uint, HashSet<uint>> EnemyUnitIDSetByJobID { get; private set; }

		public Dictionary<uint, HashSet<uint>> JobIDSetByEnemyUnitID { get; private set; }

		public void Process(List<WarFieldEnemyUnitMasterEntry> enemyUnitMasters)
		{
			EnemyUnitIDSetByJobID = new Dictionary<uint, HashSet<uint>>();
			JobIDSetByEnemyUnitID = new Dictionary<uint, HashSet<uint>>();
			List<uint> enemyIDs = new List<uint>();
			enemyUnitMasters.ForEach(unit =>
			{
				foreach (WarFieldEnemyUnitMasterEntry.Enemy enemy in unit.EnemyMap.Values)
				{
					enemyIDs.Add(enemy.ID);
				}
			});
			WarFieldEnemyMaster enemyMaster = HeapManager.Get(typeof(WarFieldEnemyMaster).ToString()) as WarFieldEnemyMaster;
			Dictionary<uint, uint> jobIDByEnemyID = new Dictionary<uint, uint>();
			// If the master returns one enemy ID twice, the later row's job overwrites the
			// earlier.
			enemyMaster.FindAllByIDs(enemyIDs).ForEach(enemy => jobIDByEnemyID[enemy.ID] = enemy.JobID);
			enemyUnitMasters.ForEach(unit =>
			{
				foreach (WarFieldEnemyUnitMasterEntry.Enemy enemy in unit.EnemyMap.Values)
				{
					// Enemies missing from the master are skipped, so a unit whose enemies are all
					// missing appears in neither map.
					if (jobIDByEnemyID.ContainsKey(enemy.ID))
					{
						Add(EnemyUnitIDSetByJobID, jobIDByEnemyID[enemy.ID], unit.ID);
						Add(JobIDSetByEnemyUnitID, unit.ID, jobIDByEnemyID[enemy.ID]);
					}
				}
			});
		}

		/// <summary>
		/// Values are sets, so repeats collapse: two enemies of job 5 in unit 9 leave {9} under job
		/// 5 and {5} under unit 9.
		/// </summary>
		private static void Add(Dictionary<uint, HashSet<uint>> map, uint key, uint value)
		{
			if (!map.ContainsKey(key))
			{
				map.Add(key, new HashSet<uint>());
			}
			map[key].Add(value);
		}
	}
}
