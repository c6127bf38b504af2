/*
 * Assembles the enemy units for one side of a war field. The first constructor reads that war
 * field's enemy unit master rows, keeps the rows for the requested side, orders them by ID and
 * wraps each row in a unit set entry without extra data. The second constructor takes a prepared
 * unit set instead. Both end in Init, which works out from the appear events which units may be
 * hidden, builds an EnemyUnit for each entry on the side and remembers the main unit.
 */
using System;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using TeldaRel.Transaction;

namespace Landetix.Model.WarField
{
	public class EnemyDeck
	{
		private List<EnemyUnit> units;
		
		public EnemyDeck(uint warFieldID, uint side, List<IUserWarFieldParameterBoostSettingData> parameterBoostSettings = null)
		{
			// 敵ユニットのリストを取得する
			WarFieldEnemyUnitMaster warFieldEnemyUnitMaster = (WarFieldEnemyUnitMaster)HeapManager.Get(typeof(WarFieldEnemyUnitMaster).ToString());
			List<WarFieldEnemyUnitMasterEntry> warFieldEnemyUnitMasters = warFieldEnemyUnitMaster.FindAllByWarFieldID(warFieldID);
			// sideでフィルタしてから敵ユニットの出現順にソートしておく.
			warFieldEnemyUnitMasters = warFieldEnemyUnitMasters.FindAll(delegate(WarFieldEnemyUnitMasterEntry findWarFieldEnemyUnitMaster) {
				return findWarFieldEnemyUnitMaster.Side == side;
			});
			warFieldEnemyUnitMasters.Sort(delegate(WarFieldEnemyUnitMasterEntry aWarFieldEnemyUnitMaster, WarFieldEnemyUnitMasterEntry bWarFieldEnemyUnitMaster) {
				// The uint difference is cast to int to get the sign; for example, 5 - 7 wraps to
				// a large uint that becomes -2 as an int, so 5 sorts first.
				return (int)(aWarFieldEnemyUnitMaster.ID - bWarFieldEnemyUnitMaster.ID);
			});
			
			// 敵ユニットをコンテンツから作成する.
			List<WarFieldEnemyUnitSet.ContentEnemyUnit> contents = new List<WarFieldEnemyUnitSet.ContentEnemyUnit>();
			warFieldEnemyUnitMasters.ForEach(delegate(WarFieldEnemyUnitMasterEntry unitMaster) {
				// The boss flag is true only when BossFlg is exactly 1; no variation or extra data
				// is supplied here.
				contents.Add(new WarFieldEnemyUnitSet.ContentEnemyUnit(
					unitMaster.UnitID,
					unitMaster,
					unitMaster.BossFlg == 1,
					unitMaster.WarFieldAreaID,
					null,
					null
				));
			});
			WarFieldEnemyUnitSet unitSet = new WarFieldEnemyUnitSet(contents);
			
			Init(warFieldID, side, unitSet, parameterBoostSettings);
		}

        public EnemyDeck(uint warFieldID, uint side, WarFieldEnemyUnitSet unitSet, List<IUserWarFieldParameterBoostSettingData> parameterBoostSettings = null)
        {
            Init(warFieldID, side, unitSet, parameterBoostSettings);
        }

		public List<EnemyUnit> Units {
			get {
				// 知らない人に書き換えられるのが嫌なのでコピーしちゃう
				return new List<EnemyUnit>(this.units);
			}
		}
		
		public List<EnemyUnit> SubUnits
		{
			get {
				// そうだね、メインユニット以外だね！
				return new List<EnemyUnit>(
					this.units.FindAll(delegate(EnemyUnit unit) {
						// Reads MainUnit.ID, so this needs a main unit; MainUnit stays null when
						// no built unit reports IsMainUnit.
						return unit.ID != MainUnit.ID;
					}));
			}
		}

		public EnemyUnit MainUnit {
			get;
			private set;
		}
		
		public uint WarFieldID {
			get;
			private set;
		}
		
		public uint Side {
			get;
			private set;
		}

		private void Init(uint warFieldID, uint side, WarFieldEnemyUnitSet unitSet, List<IUserWarFieldParameterBoostSettingData> parameterBoostSettings) {
			this.WarFieldID = warFieldID;
			this.Side = side;
			
			// 出現イベント探す
			WarFieldEventMaster eventMasters = (WarFieldEventMaster)HeapManager.Get(typeof(WarFieldEventMaster).ToString());
			List<WarFieldEventMasterEntry> warFieldEventMasters = eventMasters.FindByWarFieldID(warFieldID);
			
			Dictionary<uint, List<WarFieldEventMasterEntry>> enemyAppearEventsByEnemyUnitID = new Dictionary<uint, List<WarFieldEventMasterEntry>>();
			warFieldEventMasters.ForEach(delegate (WarFieldEventMasterEntry eventMaster) {
				// Appear events are grouped by enemy unit ID; events with unit ID 0 are ignored.
				if (eventMaster.Type == 202 && eventMaster.WarFieldEnemyUnitID != 0) { // イベントタイプが202だったら出現イベント.
					if (!enemyAppearEventsByEnemyUnitID.ContainsKey(eventMaster.WarFieldEnemyUnitID)) { // 登録されてなかったら初期化.
						enemyAppearEventsByEnemyUnitID.Add(eventMaster.WarFieldEnemyUnitID, new List<WarFieldEventMasterEntry>());
					}
					enemyAppearEventsByEnemyUnitID[eventMaster.WarFieldEnemyUnitID].Add(eventMaster);
				}
			});
			
			HashSet<uint> hideEnemyUnitIDs = new HashSet<uint>();
			foreach (KeyValuePair<uint, List<WarFieldEventMasterEntry>> pair in enemyAppearEventsByEnemyUnitID) {
				uint enemyUnitID = pair.Key;
				List<WarFieldEventMasterEntry> unitEventMasters = pair.Value;
				
				// 存在確率が 10000 のイベントが無い場合は隠蔽キャラとして扱える.
				WarFieldEventMasterEntry certainAppearEvent = unitEventMasters.Find(delegate(WarFieldEventMasterEntry eventMaster) {
					// A null Rate or a Rate of 10000 or more counts as a certain appearance. A
					// unit whose appear events all have lower rates, for example 5000 and 3000,
					// becomes a hide candidate. A unit with no appear event at all is never a
					// candidate.
					return eventMaster.Rate == null || eventMaster.Rate >= 10000;
				});
				if (certainAppearEvent == null) {
					hideEnemyUnitIDs.Add(enemyUnitID);
				}
			}

			// 敵編成情報から、敵ユニットと敵を作る.
			List<EnemyUnit> units = new List<EnemyUnit>();
			this.MainUnit = null;
			foreach(WarFieldEnemyUnitSet.ContentEnemyUnit contentEnemyUnit in unitSet.Contents) {
				WarFieldEnemyUnitMasterEntry eachWarFieldEnemyUnitMaster = contentEnemyUnit.EnemyUnitMaster;
				
				// サイドが違ったら飛ばす
				if (eachWarFieldEnemyUnitMaster.Side != side) {
					continue;
				}
				
				// 隠蔽フラグ.
				bool isHide = eachWarFieldEnemyUnitMaster.HideFlg == 1 && hideEnemyUnitIDs.Contains(eachWarFieldEnemyUnitMaster.ID);
				
				EnemyUnit unit = new EnemyUnit(contentEnemyUnit, isHide, parameterBoostSettings);
				units.Add(unit);
				if (unit.IsMainUnit) {
					// If more than one unit reports IsMainUnit, the last one in the set becomes
					// MainUnit.
					this.MainUnit = unit;
				}
			}
			this.units = units;
		}

		#region Overrides of Object
		public override string ToString ()
		{
			List<string> unitStrs = new List<string>();
			this.units.ForEach(delegate(EnemyUnit unit) {
				unitStrs.Add(unit.ToString());
			});
			string unitStr = "[ " + string.Join(", ", unitStrs.ToArray()) + " ]";
			return string.Format ("[EnemyDeck: WarFieldID={0}, Side={1}, Units={2}]", WarFieldID, Side, unitStr);
		}
		#endregion
	}
}
