/*
 * Holds the state of one attacker-versus-defender engagement on the war field and converts it to
 * and from a save dictionary. Initialzie sets the two units, resets the count and result, and
 * picks a base random seed; IncrementBattleCount then shifts the seed exposed by RandomSeed by one
 * per battle. SetBattleResult copies a BattleResult into nested value objects and the enemy battle
 * log, and ClearBattleResult drops the result. ToSaveData writes units as Side/UnitID pairs,
 * positions as x/y/z maps and the effective seed. LoadSaveData reverses this against an IWarField
 * and throws when a referenced unit, area or character slot does not exist.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Landetix.Model.Battle;

namespace Landetix.GameComponent.WarField.Model.Battle {
	/// <summary>
	/// Units are held as references to the war field's deck units. The save keeps only their Side
	/// and UnitID, so LoadSaveData must be given the IWarField whose players own those units.
	/// </summary>
	public class Battle {
		
		/**
		 * 戦闘結果を表すバリューオブジェクト
		 */
		public class ResultVelueObject {
			/// <summary>
			/// Keeps references to the passed lists rather than copies. A null helper slot is left
			/// out by ToSaveData and read back as null by LoadSaveData when the key is absent.
			/// </summary>
			public ResultVelueObject(List<ResultCharacterValueObject> attackingUnitCharacters, List<ResultCharacterValueObject> defendingUnitCharacters, byte? attackingUnitHelperCharacterSlot, byte? defendingUnitHelperCharacterSlot, bool isAuto) {
				this.AttackingUnitCharacters = attackingUnitCharacters;
				this.DefendingUnitCharacters = defendingUnitCharacters;
				this.AttackingUnitHelperCharacterSlot = attackingUnitHelperCharacterSlot;
				this.DefendingUnitHelperCharacterSlot = defendingUnitHelperCharacterSlot;
				this.IsAuto = isAuto;
			}
			
			public List<ResultCharacterValueObject> AttackingUnitCharacters { get; private set; }
			public List<ResultCharacterValueObject> DefendingUnitCharacters { get; private set; }
			public byte? AttackingUnitHelperCharacterSlot { get; private set; }
			public byte? DefendingUnitHelperCharacterSlot { get; private set; }
			public bool IsAuto { get; private set; }
		}
		
		/**
		 * 戦闘結果のキャラクター情報を表すバリューオブジェクト
		 */
		public class ResultCharacterValueObject {
			/// <summary>
			/// SlotID is the value LoadSaveData checks against the slots of the unit's characters
			/// when a saved result is restored.
			/// </summary>
			public ResultCharacterValueObject(byte slotID, uint currentLife, int currentBtlSklGauge) {
				this.SlotID = slotID;
				this.CurrentLife = currentLife;
				this.CurrentBtlSklGauge = currentBtlSklGauge;
			}
			
			public byte SlotID { get; private set; }
			public uint CurrentLife { get; private set; }
			public int CurrentBtlSklGauge { get; private set; }
		}
		
		// 乱数シード値
		private int randomSeed = int.MinValue;
		
		/// <summary>
		/// SetBattleResult fills this same instance through Copy, while LoadSaveData replaces it
		/// with a new object when the save has a "Log" entry. A reference taken earlier therefore
		/// sees the former but not the latter.
		/// </summary>
		public Landetix.Model.Battle.BattleResultForEnemeyBattleLog EnemyBattleLog = new Landetix.Model.Battle.BattleResultForEnemeyBattleLog();
		
		/**
		 * 攻撃側のユニット
		 */
		public IUnit AttackingUnit { get; private set; }
		
		/**
		 * 防御側のユニット
		 */
		public IUnit DefendingUnit { get; private set; }
		
		/**
		 * 先攻ユニット
		 */
		public IUnit FirstAttackUnit { get; set; }
		
		/**
		 * 連戦中の戦場エリア
		 */
		public IArea SerialBattleArea { get; set; }
		
		/**
		 * 何戦目か
		 */
		public uint BattleCount { get; private set; }
		
		/**
		 * 戦闘結果
		 */
		public ResultVelueObject BattleResult { get; private set; }
		
		/**
		 * 攻撃側のユニットの停止位置
		 */
		public System.Nullable<Vector3> AttackingUnitStopPosition { get; set; }
		
		/**
		 * 戦闘が発生した位置
		 */
		public System.Nullable<Vector3> ContactPosition { get; set; }
	
		/**
		 * 乱数シード値
		 */
		public int RandomSeed {
			get {
				// The effective seed is the base plus the battle count, so each battle of a series
				// gets its own seed. Example: base 1000 at BattleCount 2 gives 1002. Before
				// Initialzie, or after loading a save without RandomSeed, the base is
				// int.MinValue, so count 3 gives int.MinValue + 3.
				return this.randomSeed + (int)this.BattleCount;
			}
		}
		
		/**
		 * 戦闘を初期化する。
		 *
		 * @param attackingUnit 攻撃側のユニット
		 * @param defendingUnit 防衛側のユニット
		 */
		public void Initialzie(IUnit attackingUnit, IUnit defendingUnit) {
			this.AttackingUnit = attackingUnit;
			this.DefendingUnit = defendingUnit;
			
			// Resetting the count together with the new base starts the seed sequence over for
			// this engagement.
			this.BattleCount = 0;
			this.BattleResult = null;
			
			// The base is DateUtil.UnixTime() reduced modulo 1073741823, and that remainder always
			// fits in int before the cast. Example: 1073741830 gives 7.
			this.randomSeed = (int)(DateUtil.UnixTime() % 1073741823L);
		}
		
		/**
		 * 戦闘回数をインクリメント
		 */
		public void IncrementBattleCount() {
			// Each call moves RandomSeed forward by one, because the count is added to the base
			// there.
			this.BattleCount++;
		}
		
		/**
		 * 戦闘結果情報からオブジェクトに戦闘結果情報を変換して設定する。
		 *
		 * @param battleResult 戦闘結果情報
		 */
		public void SetBattleResult(BattleResult battleResult) {
			// 攻撃側のキャラクター情報のリストを生成
			List<ResultCharacterValueObject> attackingUnitCharacters = new List<ResultCharacterValueObject>();
			// Characters are converted in list order, so positions in the value object's lists
			// match the source lists.
			battleResult.AttackingUnitCharacters.ForEach(
				delegate (CharacterData characterData) {
					attackingUnitCharacters.Add(this.MakeResultCharacter(characterData));
				}
			);
			
			// 防御側のキャラクター情報のリストを生成
			List<ResultCharacterValueObject> defendingUnitCharacters = new List<ResultCharacterValueObject>();
			battleResult.DefendingUnitCharacters.ForEach(
				delegate (CharacterData characterData) {
					defendingUnitCharacters.Add(this.MakeResultCharacter(characterData));
				}
			);
			
			// 戦闘結果情報を設定
			this.BattleResult = new ResultVelueObject(attackingUnitCharacters, defendingUnitCharacters, battleResult.attackingUnitHelperCharacterSlotID, battleResult.defendingUnitHelperCharacterSlotID, battleResult.IsAutoMode);
			
			// 敵戦闘ログを設定
			this.EnemyBattleLog.Copy (battleResult.resultForEnemyBattleLog);
		}
		
		/**
		 * 戦闘結果をクリア
		 */
		public void ClearBattleResult() {
			// Only the result is dropped; the units, count, seed and EnemyBattleLog keep their
			// values. ToSaveData then omits the "BattleResult" key.
			this.BattleResult = null;
		}
		
		/**
		 * 戦闘結果情報のキャラクター情報からオブジェクトにキャラクター情報を変換する。
		 *
		 * @param characterData 戦闘結果情報
		 * @return キャラクター情報のオブジェクト
		 */
		private ResultCharacterValueObject MakeResultCharacter(Landetix.Model.Battle.CharacterData characterData) {
			// LoadSaveData does not use this helper; it builds the same value objects from
			// dictionary entries with its own delegate.
			return new ResultCharacterValueObject(characterData.SlotID, characterData.CurrentLife, characterData.CurrentBtlSklGauge);
		}
		
		/**
		 * 辞書化した戦場ユニット情報からユニットを探す。
		 * @param unitDict ユニット情報
		 * @param warField 戦場情報
		 * @return ユニット情報
		 */
		private IUnit FindUnitByDict(Dictionary<string, object> unitDict, IWarField warField) {
			// Values are parsed from their string form, so boxed numbers of any type and numeric
			// strings both load. A missing key throws KeyNotFoundException, and a value out of the
			// target range throws from Parse; for example, UnitID 300 overflows byte.
			uint side = uint.Parse(unitDict["Side"].ToString());
			byte unitID = byte.Parse(unitDict["UnitID"].ToString());
			
			// A missing player and a unit ID absent from that player's deck both end in the same
			// exception below, so callers never receive null.
			IPlayer player = warField.GetPlayerBySide(side);
			if (player != null) {
				IUnit unit = player.Deck.Units.Find(
					delegate(IUnit u) {
						return (u.UnitID == unitID);
					}
				);
				if (unit != null) {
					return unit;
				}
			}
			throw new Exception(string.Format("Invalid session. Unit not exists. Side:{0} UnitID:{1}", side, unitID));
		}
		
		/**
		 * 戦闘中断データから戦場データを復元する。
		 * @param saveData 戦場中断データ
		 * @param warField 戦場情報
		 */
		public void LoadSaveData(Dictionary<string, object> saveData, IWarField warField) {
			// Each absent optional key resets its property to null, so these properties never keep
			// values from before the load.
			if (saveData.ContainsKey("AttackingUnit")) {
				Dictionary<string, object> attackingUnitDict = saveData["AttackingUnit"] as Dictionary<string, object>;
				this.AttackingUnit = FindUnitByDict(attackingUnitDict, warField);
			} else {
				this.AttackingUnit = null;
			}
			
			if (saveData.ContainsKey("DefendingUnit")) {
				Dictionary<string, object> defendingUnitDict = saveData["DefendingUnit"] as Dictionary<string, object>;
				this.DefendingUnit = FindUnitByDict(defendingUnitDict, warField);
			} else {
				this.DefendingUnit = null;
			}
			
			if (saveData.ContainsKey("FirstAttackUnit")) {
				Dictionary<string, object> firstAttackUnitDict = saveData["FirstAttackUnit"] as Dictionary<string, object>;
				this.FirstAttackUnit = FindUnitByDict(firstAttackUnitDict, warField);
			} else {
				this.FirstAttackUnit = null;
			}
			
			if (saveData.ContainsKey("AttackingUnitStopPosition")) {
				Dictionary<string, object> attackingUnitStopPositionDict = saveData["AttackingUnitStopPosition"] as Dictionary<string, object>;
				// Each of x, y and z must be present and parse as float, or the load throws.
				this.AttackingUnitStopPosition = new Vector3(float.Parse(attackingUnitStopPositionDict["x"].ToString()), 
					float.Parse(attackingUnitStopPositionDict["y"].ToString()), 
					float.Parse(attackingUnitStopPositionDict["z"].ToString()));
			} else {
				this.AttackingUnitStopPosition = null;
			}
			
			if (saveData.ContainsKey("ContactPosition")) {
				Dictionary<string, object> contactPositionDict = saveData["ContactPosition"] as Dictionary<string, object>;
				this.ContactPosition = new Vector3(float.Parse(contactPositionDict["x"].ToString()), 
					float.Parse(contactPositionDict["y"].ToString()), 
					float.Parse(contactPositionDict["z"].ToString()));
			} else {
				this.ContactPosition = null;
			}
			
			if (saveData.ContainsKey("SerialBattleAreaID")) {
				uint serialBattleAreaID = uint.Parse(saveData["SerialBattleAreaID"].ToString());
				this.SerialBattleArea = warField.GetAreaByID(serialBattleAreaID);
				// An unknown area ID throws instead of being read as no serial battle area.
				if (this.SerialBattleArea == null) {
					throw new Exception(string.Format("Invalid session. Area not exists. AreaID:{0}", serialBattleAreaID));
				}
			} else {
				this.SerialBattleArea = null;
			}
			
			// This is the only top-level key read without a ContainsKey check, so a save without
			// it throws KeyNotFoundException. It is read before the seed block below, which
			// subtracts it.
			this.BattleCount = uint.Parse(saveData["BattleCount"].ToString());
			if (saveData.ContainsKey("BattleResult")) {
				// 戦闘キャラクター情報を作成
				Func<Dictionary<string, object>, ResultCharacterValueObject> makeResultCharacter =
					delegate(Dictionary<string, object> resultCharacterDict) {
						// Each character entry needs SlotID, CurrentLife and CurrentBtlSklGauge.
						// Ranges follow the target types, so a SlotID above 255 or a negative
						// CurrentLife throws OverflowException.
						return new ResultCharacterValueObject(byte.Parse(resultCharacterDict["SlotID"].ToString()), 
							uint.Parse(resultCharacterDict["CurrentLife"].ToString()), 
							int.Parse(resultCharacterDict["CurrentBtlSklGauge"].ToString()));
					};
				
				// 戦闘結果を作成
				Dictionary<string, object> resultDict = saveData["BattleResult"] as Dictionary<string, object>;
				
				List<ResultCharacterValueObject> attackingUnitCharacters = new List<ResultCharacterValueObject>();
				HashSet<byte> resultAttackingCharacterSlotIDSet = new HashSet<byte>();
				(resultDict["AttackingUnitCharacters"] as List<System.Object>).ForEach(
					delegate(object resultCharacterObject) {
						ResultCharacterValueObject resultCharacter = makeResultCharacter.Invoke(resultCharacterObject as Dictionary<string, object>);
						attackingUnitCharacters.Add(resultCharacter);
						// The slot set serves only the checks below. A duplicated SlotID adds two
						// entries to the list but only one to the set.
						resultAttackingCharacterSlotIDSet.Add(resultCharacter.SlotID);
					}
				);
				
				// 内部データと結果データのキャラクターの内容が一致しているかチェック
				this.AttackingUnit.Characters.ForEach(
					delegate(ICharacter character) {
						// キャラクター対応表に含まれていなかったら例外
						if (!resultAttackingCharacterSlotIDSet.Contains(character.SlotID)) {
							// The check runs one way: every character of the unit must appear
							// among the saved slots, but extra saved slots are accepted. Example:
							// unit slots {0,1} with saved {0,1,2} loads, while saved {0} throws
							// for slot 1. A save with BattleResult but no AttackingUnit fails at
							// this check, because AttackingUnit is then null.
							throw new Exception(string.Format("Invalid session. Inconsistant characters in unit. Side:{0} UnitID:{1} SlotID:{2}", character.Side, character.UnitID, character.SlotID));
						}
					}
				);
				
				List<ResultCharacterValueObject> defendingUnitCharacters = new List<ResultCharacterValueObject>();
				HashSet<byte> resultDefendingCharacterSlotIDSet = new HashSet<byte>();
				(resultDict["DefendingUnitCharacters"] as List<System.Object>).ForEach(
					delegate(object resultCharacterObject) {
						ResultCharacterValueObject resultCharacter = makeResultCharacter.Invoke(resultCharacterObject as Dictionary<string, object>);
						defendingUnitCharacters.Add(resultCharacter);
						resultDefendingCharacterSlotIDSet.Add(resultCharacter.SlotID);
					}
				);
				
				// 内部データと結果データのキャラクターの内容が一致しているかチェック
				this.DefendingUnit.Characters.ForEach(
					delegate(ICharacter character) {
						// キャラクター対応表に含まれていなかったら例外
						if (!resultDefendingCharacterSlotIDSet.Contains(character.SlotID)) {
							// Same one-way check for the defending unit; extra saved slots are
							// allowed.
							throw new Exception(string.Format("Invalid session. Inconsistant characters in unit. Side:{0} UnitID:{1} SlotID:{2}", character.Side, character.UnitID, character.SlotID));
						}
					}
				);
				
				byte? attackingUnitHelperCharacterSlot = null;
				if (resultDict.ContainsKey("AttackingUnitHelperCharacterSlot")) {
					attackingUnitHelperCharacterSlot = byte.Parse(resultDict["AttackingUnitHelperCharacterSlot"].ToString());
					// A saved helper slot must also be one of that side's saved character slots,
					// otherwise loading throws. An absent key leaves the slot null.
					if (attackingUnitHelperCharacterSlot != null && !resultAttackingCharacterSlotIDSet.Contains((byte)attackingUnitHelperCharacterSlot)) {
						throw new Exception(string.Format("Invalid session. Missing helper character data. Side:{0} UnitID:{1} SlotID:{2}", this.AttackingUnit.Side, this.AttackingUnit.UnitID, attackingUnitHelperCharacterSlot));
					}
				}
				
				byte? defendingUnitHelperCharacterSlot = null;
				if (resultDict.ContainsKey("DefendingUnitHelperCharacterSlot")) {
					defendingUnitHelperCharacterSlot = byte.Parse(resultDict["DefendingUnitHelperCharacterSlot"].ToString());
					if (defendingUnitHelperCharacterSlot != null && !resultDefendingCharacterSlotIDSet.Contains((byte)defendingUnitHelperCharacterSlot)) {
						throw new Exception(string.Format("Invalid session. Missing helper character data. Side:{0} UnitID:{1} SlotID:{2}", this.DefendingUnit.Side, this.DefendingUnit.UnitID, defendingUnitHelperCharacterSlot));
					}
				}
				
				// The auto flag is not written by ToSaveData, so a restored result always reports
				// IsAuto as false.
				bool isAuto = false;
				this.BattleResult = new ResultVelueObject(attackingUnitCharacters, defendingUnitCharacters, attackingUnitHelperCharacterSlot, defendingUnitHelperCharacterSlot, isAuto);
				
			} else {
				this.BattleResult = null;
			}
			
			// The saved value is the effective seed, which already includes BattleCount, so
			// BattleCount is taken off to get the base back.
			if (saveData.ContainsKey("RandomSeed")) {
				int randomSeed = int.Parse(saveData["RandomSeed"].ToString());
				// Example: a saved 1005 with BattleCount 5 restores base 1000, and RandomSeed
				// again yields 1005.
				this.randomSeed = randomSeed - (int)this.BattleCount;
			} else {
				// Without a saved seed the base falls back to int.MinValue, the same value a
				// Battle has before Initialzie.
				this.randomSeed = int.MinValue;
			}
			
			// Without "Log", EnemyBattleLog keeps whatever it held before the load.
			if (saveData.ContainsKey("Log")) {
				Dictionary<string, object> resultLog = saveData["Log"] as Dictionary<string, object>;
				this.EnemyBattleLog = new BattleResultForEnemeyBattleLog();
				// Every listed key but "result", which saves made before it was kept lack, is
				// required once "Log" exists; a missing one throws KeyNotFoundException.
				if (resultLog.ContainsKey("result")) {
					this.EnemyBattleLog.result = int.Parse(resultLog["result"].ToString());
				}
				this.EnemyBattleLog.attack_first_flag = int.Parse(resultLog["attack_first_flag"].ToString());
				this.EnemyBattleLog.passiveSkillIDNum = int.Parse(resultLog["passiveSkillIDNum"].ToString());
				this.EnemyBattleLog.resists1Num = int.Parse(resultLog["resists1Num"].ToString());
				this.EnemyBattleLog.resists2Num = int.Parse(resultLog["resists2Num"].ToString());
				this.EnemyBattleLog.resists3Num = int.Parse(resultLog["resists3Num"].ToString());
				this.EnemyBattleLog.resists4Num = int.Parse(resultLog["resists4Num"].ToString());
				this.EnemyBattleLog.resists5Num = int.Parse(resultLog["resists5Num"].ToString());
				this.EnemyBattleLog.resists6Num = int.Parse(resultLog["resists6Num"].ToString());
				this.EnemyBattleLog.killer1Num = int.Parse(resultLog["killer1Num"].ToString());
				this.EnemyBattleLog.killer2Num = int.Parse(resultLog["killer2Num"].ToString());
				this.EnemyBattleLog.leaderSkill = int.Parse(resultLog["leaderSkill"].ToString());
				this.EnemyBattleLog.specialAttackId = int.Parse(resultLog["specialAttackId"].ToString());
				this.EnemyBattleLog.skillId11 = int.Parse(resultLog["skillId11"].ToString());
				this.EnemyBattleLog.skillId12 = int.Parse(resultLog["skillId12"].ToString());
				this.EnemyBattleLog.skillId13 = int.Parse(resultLog["skillId13"].ToString());
				this.EnemyBattleLog.skillId14 = int.Parse(resultLog["skillId14"].ToString());
				this.EnemyBattleLog.skillId15 = int.Parse(resultLog["skillId15"].ToString());
				this.EnemyBattleLog.skillId21 = int.Parse(resultLog["skillId21"].ToString());
				this.EnemyBattleLog.skillId22 = int.Parse(resultLog["skillId22"].ToString());
				this.EnemyBattleLog.skillId23 = int.Parse(resultLog["skillId23"].ToString());
				this.EnemyBattleLog.skillId24 = int.Parse(resultLog["skillId24"].ToString());
				this.EnemyBattleLog.skillId25 = int.Parse(resultLog["skillId25"].ToString());
				// comboSkill is kept as a string, unlike the integer fields above.
				this.EnemyBattleLog.comboSkill = resultLog["comboSkill"].ToString();
			}
		}
		
		/**
		 * 戦闘中断データを生成する。
		 */
		public Dictionary<string, object> ToSaveData() {
			// Numbers are stored as their native types, and LoadSaveData reads them back through
			// ToString and Parse. A serialization round trip that turns them into other numeric
			// types or strings therefore still loads.
			Dictionary<string, object> saveData = new Dictionary<string, object>();
			
			// Units are saved only as Side and UnitID; LoadSaveData resolves them again through
			// FindUnitByDict.
			if (this.AttackingUnit != null) {
				Dictionary<string, object> attackingUnit = new Dictionary<string, object>{
					{"Side", this.AttackingUnit.Side},
					{"UnitID", this.AttackingUnit.UnitID}
				};
				saveData.Add("AttackingUnit", attackingUnit);
			}
			if (this.DefendingUnit != null) {
				Dictionary<string, object> defendingUnit = new Dictionary<string, object>{
					{"Side", this.DefendingUnit.Side},
					{"UnitID", this.DefendingUnit.UnitID}
				};
				saveData.Add("DefendingUnit", defendingUnit);
			}
			if (this.FirstAttackUnit != null) {
				Dictionary<string, object> firstAttackUnit = new Dictionary<string, object>{
					{"Side", this.FirstAttackUnit.Side},
					{"UnitID", this.FirstAttackUnit.UnitID}
				};
				saveData.Add("FirstAttackUnit", firstAttackUnit);
			}
			if (this.AttackingUnitStopPosition != null) {
				Dictionary<string, object> attackingUnitStopPositionObject = new Dictionary<string, object>{
					{"x", this.AttackingUnitStopPosition.Value.x},
					{"y", this.AttackingUnitStopPosition.Value.y},
					{"z", this.AttackingUnitStopPosition.Value.z}
				};
				saveData.Add("AttackingUnitStopPosition", attackingUnitStopPositionObject);
			}
			if (this.ContactPosition != null) {
				Dictionary<string, object> attackingUnitStopPositionObject = new Dictionary<string, object>{
					{"x", this.ContactPosition.Value.x},
					{"y", this.ContactPosition.Value.y},
					{"z", this.ContactPosition.Value.z}
				};
				saveData.Add("ContactPosition", attackingUnitStopPositionObject);
			}
			// Only the area ID is saved; loading resolves it with GetAreaByID.
			if (this.SerialBattleArea != null) {
				saveData.Add("SerialBattleAreaID", this.SerialBattleArea.ID);
			}
			// Always written, since LoadSaveData requires this key.
			saveData.Add("BattleCount", this.BattleCount);
			if (this.BattleResult != null) {
				// 戦闘キャラクター情報を作成
				Func<ResultCharacterValueObject, Dictionary<string, object>> makeCharacterDict = 
					delegate(ResultCharacterValueObject resultCharacter) {
						Dictionary<string, object> resultCharacterDict = new Dictionary<string, object>{
							{"SlotID", resultCharacter.SlotID},
							{"CurrentLife", resultCharacter.CurrentLife},
							{"CurrentBtlSklGauge", resultCharacter.CurrentBtlSklGauge}
						};
						return resultCharacterDict;
					};
				
				// Character entries go into List<object> because LoadSaveData casts these values
				// with as List<object>; any other list type would make that cast yield null.
				List<System.Object> attackingCharacterObjects = new List<System.Object>();
				this.BattleResult.AttackingUnitCharacters.ForEach(
					delegate(ResultCharacterValueObject resuctCharacter) {
						attackingCharacterObjects.Add(makeCharacterDict.Invoke(resuctCharacter));
					}
				);
				
				List<System.Object> defendingCharacterObjects = new List<System.Object>();
				this.BattleResult.DefendingUnitCharacters.ForEach(
					delegate(ResultCharacterValueObject resuctCharacter) {
						defendingCharacterObjects.Add(makeCharacterDict.Invoke(resuctCharacter));
					}
				);
				
				Dictionary<string, object> battleResult = new Dictionary<string, object>{
					{"AttackingUnitCharacters", attackingCharacterObjects},
					{"DefendingUnitCharacters", defendingCharacterObjects}
				};
				// Helper slots are written only when set, matching LoadSaveData's rule that an
				// absent key means null.
				if (this.BattleResult.AttackingUnitHelperCharacterSlot != null) {
					battleResult["AttackingUnitHelperCharacterSlot"] = this.BattleResult.AttackingUnitHelperCharacterSlot.Value;
				}
				if (this.BattleResult.DefendingUnitHelperCharacterSlot != null) {
					battleResult["DefendingUnitHelperCharacterSlot"] = this.BattleResult.DefendingUnitHelperCharacterSlot.Value;
				}
				
				saveData["BattleResult"] = battleResult;
			}
			
			// Written even when Initialzie was never called; the value is then int.MinValue plus
			// BattleCount.
			saveData.Add("RandomSeed", this.RandomSeed);
			
			// The log is written only when its result is nonzero. A log with result 0 is left out
			// of the save entirely, including its skill and count fields.
			if (this.EnemyBattleLog.result != 0) {
				Dictionary<string, object> resultLog = new Dictionary<string, object>();
				resultLog["attack_first_flag"] = this.EnemyBattleLog.attack_first_flag;
				resultLog["passiveSkillIDNum"] = this.EnemyBattleLog.passiveSkillIDNum;
				resultLog["resists1Num"] = this.EnemyBattleLog.resists1Num;
				resultLog["resists2Num"] = this.EnemyBattleLog.resists2Num;
				resultLog["resists3Num"] = this.EnemyBattleLog.resists3Num;
				resultLog["resists4Num"] = this.EnemyBattleLog.resists4Num;
				resultLog["resists5Num"] = this.EnemyBattleLog.resists5Num;
				resultLog["resists6Num"] = this.EnemyBattleLog.resists6Num;
				resultLog["killer1Num"] = this.EnemyBattleLog.killer1Num;
				resultLog["killer2Num"] = this.EnemyBattleLog.killer2Num;
				resultLog["result"] = this.EnemyBattleLog.result;
				resultLog["leaderSkill"] = this.EnemyBattleLog.leaderSkill;
				resultLog["specialAttackId"] = this.EnemyBattleLog.specialAttackId;
				resultLog["skillId11"] = this.EnemyBattleLog.skillId11;
				resultLog["skillId12"] = this.EnemyBattleLog.skillId12;
				resultLog["skillId13"] = this.EnemyBattleLog.skillId13;
				resultLog["skillId14"] = this.EnemyBattleLog.skillId14;
				resultLog["skillId15"] = this.EnemyBattleLog.skillId15;
				resultLog["skillId21"] = this.EnemyBattleLog.skillId21;
				resultLog["skillId22"] = this.EnemyBattleLog.skillId22;
				resultLog["skillId23"] = this.EnemyBattleLog.skillId23;
				resultLog["skillId24"] = this.EnemyBattleLog.skillId24;
				resultLog["skillId25"] = this.EnemyBattleLog.skillId25;
				resultLog["comboSkill"] = this.EnemyBattleLog.comboSkill;
				saveData["Log"] = resultLog;
			}

			return saveData;
		}
	}
}
