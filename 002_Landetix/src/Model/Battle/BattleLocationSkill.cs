/*
 * Wraps one battle location skill master entry and returns its name, summary and AtkCoeff,
 * DefCoeff and WisCoeff values. When the entry is missing or flagged invalid it falls back to
 * empty strings and 100. The builder fetches the master table from the shared heap by its type
 * name and picks the entry for an area type. If no entry matches, it uses the master's designated
 * invalid entry.
 */
using Landetix.Dao.MasterData;

namespace Landetix.Model.Battle {
	public class BattleLocationSkill {
		private BattleLocationSkillMasterEntry master;

		public BattleLocationSkill( BattleLocationSkillMasterEntry master ) {
			this.master = master;
		}
		
		public bool IsValid() {
			return (master != null) && ( ! master.IsInvalid );
		}

		public string GetName() {
			if ( IsValid() ) {
				return master.Name;
			} else {
				return string.Empty;
			}
		}

		public string GetSummary() {
			if ( IsValid() ) {
				return master.Summary;
			} else {
				return string.Empty;
			}
		}

		/// <summary>
		/// A stored coefficient of 0 counts as unset, so a valid entry holding 0 also yields 100;
		/// the same rule holds for DefCoeff and WisCoeff.
		/// </summary>
		public int AtkCoeff() {
			if ( IsValid() && master.AtkCoeff != 0) {
				return master.AtkCoeff;
			} else {
				return 100;
			}
		}

		public int DefCoeff() {
			if ( IsValid() && master.DefCoeff != 0) {
				return master.DefCoeff;
			} else {
				return 100;
			}
		}

		public int WisCoeff() {
			if ( IsValid() && master.WisCoeff != 0) {
				return master.WisCoeff;
			} else {
				return 100;
			}
		}
	}

	public class BattleLocationSkillBuilder {
		public BattleLocationSkillBuilder() {
		}

		/// <summary>
		/// A missing area only logs a warning and returns the invalid entry's skill. Callers still
		/// get an object, but its IsValid may be false.
		/// </summary>
		public static BattleLocationSkill BuildByAreaType( uint areaType ) {
			BattleLocationSkillMaster master = (BattleLocationSkillMaster)TeldaRel.Transaction.HeapManager.Get( typeof( BattleLocationSkillMaster ).ToString() );
            BattleLocationSkillMasterEntry data = master.FindByAreaType( areaType );
            if ( data == null ) {
				global::Debug.LogWarning( string.Format( "Battle location skill master for areaType: {0} was not found!", areaType ) );
                return BuildInvalidLocationSkill();
            }
            return BuildByBattleLocationSkillMaster( data );
		}

		/// <summary>
		/// Throws if the master has no invalid-data entry, so the fallback in BuildByAreaType fails
		/// loudly instead of returning null.
		/// </summary>
		public static BattleLocationSkill BuildInvalidLocationSkill() {
			BattleLocationSkillMaster master = (BattleLocationSkillMaster)TeldaRel.Transaction.HeapManager.Get( typeof( BattleLocationSkillMaster ).ToString() );

			BattleLocationSkillMasterEntry invalidData = master.GetInvalidDataEntry();
			if ( invalidData == null ) {
				throw new System.Exception( string.Format( "Battle location skill master for invalid data is not found" ) );;
			} else {
				return BuildByBattleLocationSkillMaster( invalidData );
			}
		}

		private static BattleLocationSkill BuildByBattleLocationSkillMaster( BattleLocationSkillMasterEntry BattleLocationSkillMaster ) {
			return new BattleLocationSkill( BattleLocationSkillMaster );
		}
	}
}
