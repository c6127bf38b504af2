/*
 * Models a unit of battle charas with one leader slot. The constructor rebuilds every chara it is
 * given, links each one back to the unit, applies the leader's passive skill and initialises the
 * CharacterType reviser. Helpers can be appended, or swapped in for a dead chara or a slot. Each
 * such change reruns the reviser update and SetupCharaAdditionally, so the newcomer gets the unit,
 * the location skill, the leader passive where allowed, and recovered HP. The side and the passive
 * skill depend on the chara in mainCharaSlotID, so a unit with no chara in that slot throws during
 * construction.
 */
using System;
using System.Collections.Generic;
using Landetix.Library;

namespace Landetix.Model.Battle {
	/// <summary>
	/// ユニットモデル
	/// </summary>
	public class BattleUnitModel : IBattleUnit {
		/// <summary>
		/// ユニット番号
		/// </summary>
		private int id;

		/// <summary>
		/// ユニットが持つキャラ
		/// </summary>
		private List<BattleChara> charas;

		/// <summary>
		/// メインキャラスロット
		/// </summary>
		private byte mainCharaSlotID;

		/// <summary>
		/// リーダーのパッシブスキル
		/// </summary>
		private BattlePassiveSkillReviser leaderPassiveSkill = null;

		/// <summary>
		/// 所属するプレイヤー
		/// </summary>
		private BattlePlayerBase player = null;

		/// <summary>
		/// 移動スキル
		/// </summary>
		private BattleLocationSkill locationSkill = null;
		
		/// <summary>
		/// CharacterType特殊パラメーター機能回りのビジネスロジック処理クラス
		/// </summary>
		private CharacterTypeUnitReviser characterTypeUnitReviser = null;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name='id'>
		/// ユニット番号
		/// </param>
		/// <param name='charas'>
		/// ユニットに入れるキャラ
		/// </param>
		/// <param name='mainCharaSlotID'>
		/// リーダーとなるキャラのスロット
		/// </param>
		public BattleUnitModel(int id, List<BattleChara> charas, byte mainCharaSlotID) {

			this.id = id;
			List<BattleChara> neoCharas = new List<BattleChara>();
			// このUnitに入っているCharaを使い、
			// 全く同じステータスを持つが、まだ戦闘で使われていないCharaでUnitを作り直す
			foreach(var prevChara in charas) {
				// What the copy keeps is decided by MakeCharacterData(false). The unit never
				// stores the list passed in or its chara objects, only the rebuilt ones.
				BattleChara neoChara = BattleCharaBuilder.BuildByCharacterData(prevChara.MakeCharacterData(false));
				neoCharas.Add(neoChara);
			}
			this.charas = neoCharas;

			this.mainCharaSlotID = mainCharaSlotID;

			// Every chara must be in the list and linked before SetPassiveSkill runs, because it
			// finds the leader among these charas and throws if none has mainCharaSlotID.
			foreach(BattleChara battleChara in this.charas) {
				battleChara.SetUnit(this);
			}
			SetPassiveSkill();
			
			// The reviser is created only after the charas are in place, because Update receives
			// this unit. Passing true means a rise in AdditionalLife during construction adds no
			// HP to anyone.
			this.characterTypeUnitReviser = new CharacterTypeUnitReviser();
			UpdateCharacterTypeUnitReviser(true);
		}
		/// <summary>
		/// このユニットの複製を作る
		/// </summary>
		/// <returns>誕生したばかりのユニット（バトル未使用）</returns>
		public BattleUnitModel Clone() {
			// Goes through the constructor, so the copy gets freshly rebuilt charas from the
			// current list, including any helper in it. The player and the location skill are not
			// carried over and stay null in the copy.
			BattleUnitModel result = new BattleUnitModel(id, charas, mainCharaSlotID);
			return result;
		}

		/// <summary>
		/// ユニットのオーナーである操作者を設定
		/// </summary>
		/// <param name='player'>
		/// 操作者
		/// </param>
		public void SetPlayer(BattlePlayerBase player) {
			this.player = player;
		}

		/// <summary>
		/// ユニットのオーナーである操作者を返す
		/// </summary>
		public BattlePlayerBase GetPlayer() {
			return this.player;
		}
		/// <summary>
		/// ユニットのオーナーである操作者を返す
		/// </summary>
		public IBattlePlayerBase GetPlayerIF() {	
			return this.player;
		}

		/// <summary>
		/// このユニットが持つキャラの一覧を返す
		/// </summary>
		/// <returns>対象の一覧</returns>
		public List<BattleChara> GetCharas() {
			// A shallow copy: adding or removing entries does not change the unit, but the charas
			// are the same objects.
			return new List<BattleChara>(this.charas);
		}
		/// <summary>
		/// このユニットが持つキャラの一覧を返す
		/// </summary>
		/// <returns>対象の一覧</returns>
		public List<IBattleChara> GetCharasIF() {
			// Copied one by one into a new list, because a List<BattleChara> cannot be returned as
			// a List<IBattleChara>.
			var charaList = new List<IBattleChara>();
			foreach(var chara in charas) {
				charaList.Add(chara);
			}
			return charaList;
		}

		/// <summary>
		/// ユニットIDを返す
		/// </summary>
		/// <returns>ユニットID</returns>
		public int GetId() {
			return this.id;
		}

		/// <summary>
		/// ユニットのプレイヤーのサイド（上下関係）を返す
		/// </summary>
		/// <returns>プレイヤーのサイド（上下関係）</returns>
		public Side GetSide() {
			// Needs a chara in the leader slot, because GetLeaderChara returns null when no SlotID
			// matches.
			return this.GetLeaderChara().GetSide();
		}

		/// <summary>
		/// AIのキャッシュを破棄
		/// </summary>
		public void InvalidateAI() {
			foreach(var chara in charas) {
				chara.InvalidateAI();
			}
		}
		
		/// <summary>
		/// リーダーとなるキャラを返す。
		/// </summary>
		public BattleChara GetLeaderChara() {
			// Returns the first chara whose SlotID equals mainCharaSlotID, or null if there is
			// none.
			return charas.Find(battleChara=> battleChara.SlotID == mainCharaSlotID);
		}
		/// <summary>
		/// リーダーとなるキャラを返す。
		/// </summary>
		public IBattleChara GetLeaderCharaIF() {
			return this.GetLeaderChara();
		}

		/// <summary>
		/// ユニットに生存しているキャラがいるかどうか
		/// </summary>
		public bool IsAlive() {
			// Starts at false and ORs in each chara's state. An empty unit therefore counts as
			// dead, and one living chara is enough to make the unit alive.
			bool isAlive = false;
			foreach(BattleChara battleChara in this.charas) {
				isAlive |= battleChara.IsAlive();
			}
			return isAlive;
		}
		
		/// <summary>
		/// ユニットにいる生存キャラを返す
		/// </summary>
		/// <returns>キャラ</returns>
		public List<BattleChara> GetAliveCharas() {
			 return charas.FindAll(battleChara=>battleChara.IsAlive());
		}
		/// <summary>
		/// ユニットにいる生存キャラを返す
		/// </summary>
		/// <returns>キャラ</returns>
		public List<IBattleChara> GetAliveCharasIF() {
			var aliveCharas = new List<IBattleChara>();
			foreach(var chara in GetAliveCharas()) {
				aliveCharas.Add(chara);
			}				
			return aliveCharas;
		}

		/// <summary>
		/// ユニットにいるリーダー以外の生存キャラを返す
		/// </summary>
		/// <returns>キャラ</returns>
		public List<BattleChara> GetAliveCharasWithoutLeader() {
			// Whether a chara is the leader is decided by that chara's own IsLeader, not by
			// mainCharaSlotID.
			return charas.FindAll(battleChara=>!battleChara.IsLeader() && battleChara.IsAlive());
		}

		/// <summary>
		/// ユニットにいるキャラのうち、指定したidを除外したキャラを返す
		/// </summary>
		/// <param name="idList">除外したいid一覧</param>
		/// <param name="isCheckAlive">生存していることをチェックするかのフラグ</param>
		/// <returns>キャラ</returns>
		public List<BattleChara> GetCharasNotEqualIDList(List<int> idList, bool isCheckAlive) {
			 return this.charas.FindAll(
				x => {
					// Keeps the charas whose GetId is not in idList; when isCheckAlive is true,
					// dead charas are dropped first. Example: with idList [3,5] and charas with
					// IDs 3, 4 and 5, only 4 is returned. An empty idList returns every chara, or
					// every living one.
					if(isCheckAlive && ! x.IsAlive()) { //死んでいる場合はfalse
						return false; 
					}
					
					bool isAfeterMatchingID = true;
					foreach(int id in idList){
						if( x.GetId() == id){
							isAfeterMatchingID = false;
							break;
						}
					}
					
					return isAfeterMatchingID;
				}	
			);
		}

		/// <summary>
		/// ユニットにいる指定したidのキャラを返す
		/// </summary>
		/// <param name="battleCharaId">キャラのバトルID</param>
		/// <returns>キャラ</returns>
		public BattleChara GetCharaOf(int battleCharaId) {
			return charas.Find(chara => chara.GetId() == battleCharaId);
		}
		/// <summary>
		/// ユニットにいる指定したidのキャラを返す
		/// </summary>
		/// <param name="battleCharaId">キャラのバトルID</param>
		/// <returns>キャラ</returns>
		public IBattleChara GetCharaOfIF(int battleCharaId) {
			return this.GetCharaOf(battleCharaId);
		}
		
		/// <summary>
		/// ロケーションスキルを設定する
		/// </summary>
		/// <param name="locationSkill">ロケーションスキル</param>
		public void SetLocationSkill(BattleLocationSkill locationSkill) {
			// Pushes the skill to the charas present now. Charas added later get it through
			// SetupCharaAdditionally, which reads the stored field.
			foreach(var chara in charas) {
				chara.SetLocationSkill(locationSkill);
			}
			this.locationSkill = locationSkill;
		}

		/// <summary>
		/// ロケーションスキルを返す
		/// </summary>
		/// <returns>ロケーションスキル</returns>
		public BattleLocationSkill GetLocationSkill() {
			return this.locationSkill;
		}
		
		/// <summary>
		/// パッシブスキルを返す
		/// </summary>
		/// <returns>パッシブスキル</returns>
		public BattlePassiveSkillReviser GetPassiveSkill() {
			return this.leaderPassiveSkill;
		}
		
		public CharacterTypeUnitReviser GetCharacterTypeUnitReviser() {
			return this.characterTypeUnitReviser;
		}
		
		/// <summary>
		/// Reaches only the charas in the list at the time of the call.
		/// </summary>
		public void SetBattleRandom(BattleRandom battleRandom) {
			foreach(var chara in charas) {
				chara.SetBattleRandom(battleRandom);
			}
		}

		/// <summary>
		/// リーダーのパッシブスキルを設定する
		/// </summary>
		private void SetPassiveSkill() {
			// The leader is the chara found by slot. If the leader is dead, a reviser built from
			// null is used instead, so leaderPassiveSkill is never null afterwards, and
			// SetupCharaAdditionally depends on that.
			BattleChara leaderChara = GetLeaderChara();

			if(leaderChara == null) {
				throw new Exception("LeaderChara is not found");
			}

			if(leaderChara.IsAlive()) {
				leaderPassiveSkill = new BattlePassiveSkillReviser(leaderChara.Trait.PassiveSkill);
			} else {
				leaderPassiveSkill = new BattlePassiveSkillReviser(null);
			}

			// Only the charas that the reviser accepts through IsAvailable get it.
			foreach(var chara in charas) {
				if(this.leaderPassiveSkill.IsAvailable(chara)) {
					chara.SetPassiveSkillReviser(this.leaderPassiveSkill);
				}
			}
		}
		
		/// <summary>
		/// 助っ人をユニットに追加する
		/// </summary>
		/// <param name="helperChara">助っ人</param>
		public void AddHelperChara(BattleChara helperChara) {
			// The helper is appended, so the unit grows by one. Updating with false means a higher
			// life bonus raises the HP of the living charas.
			this.charas.Add(helperChara);
			UpdateCharacterTypeUnitReviser(false);
			SetupCharaAdditionally(helperChara);			
		}
		
		/// <summary>
		/// 死亡したキャラと助っ人を置き換える
		/// </summary>
		/// <param name="deadChara">死亡したキャラ</param>
		/// <param name="helperChara">助っ人</param>
		public void ReplaceDeadCharaWithHelperChara(BattleChara deadChara, BattleChara helperChara) {
			// Matching is by reference, and deadChara must be in the list. Otherwise FindIndex
			// returns -1 and the indexer throws ArgumentOutOfRangeException. The helper takes the
			// dead chara's position in the list.
			var deadCharaIndex = charas.FindIndex(x => x == deadChara);
			charas[deadCharaIndex] = helperChara;
			UpdateCharacterTypeUnitReviser(false);
			SetupCharaAdditionally(helperChara);
		}
		

		/// <summary>
		/// ユニットの全キャラを回復し、セットアップし直す
		/// 助っ人モードが設定された場合は助っ人と本来のキャラを入れ替える
		/// </summary>
		/// <param name="recoverChara">助っ人モードが設定されている場合は助っ人。でなければnull</param>
		/// <returns>助っ人の出現情報</returns>
		public HelperAppearanceInfo RecoverUnitAll(BattleChara recoverChara) {
			BattleChara oldHelperChara = null;
			
			// ┌───┐
			// │助っ人呼出し時、元のキャラと助っ人の交代判定 │
			// └───┘
			if(recoverChara != null) {
				// The chara in recoverChara's slot is replaced in place, which keeps the list
				// order. If no chara has that slot, only an error is logged and recoverChara is
				// not added, yet it still goes into the returned info.
				oldHelperChara = charas.Find(x => x.SlotID == recoverChara.SlotID);
				if(oldHelperChara == null) {
					Debug.LogError( string.Format("replaced chara by helper slot [{0}] is null", recoverChara.SlotID) );
				}
				else {
					var oldHelperCharaIndex = charas.FindIndex(x => x == oldHelperChara);
					charas[oldHelperCharaIndex] = recoverChara;	
				}				
			}
			
			// Each chara gets RecoverAll first and then SetupCharaAdditionally, which also calls
			// RecoverHp.
			foreach(var battleChara in this.charas) {
				//┌───────┐
				//│HP回復、PS適用│
				//└───────┘
				battleChara.RecoverAll();
				this.SetupCharaAdditionally(battleChara);
			}
			
			// The chara that was swapped out is no longer in the list, so the loop above misses it
			// and it is recovered here.
			if(oldHelperChara != null) {
				//┌───────┐
				//│交代されたキャラのHP回復│
				//└───────┘
				oldHelperChara.RecoverAll();
			}
			
			// When recoverChara is null, both values passed here are null.
			return new HelperAppearanceInfo(oldHelperChara, recoverChara);
		}

		/// <summary>
		/// CharacterType特殊パラメーター機能のバトルデータに更新かけたいタイミングで呼び出す。
		/// </summary>
		/// <param name="isInitialization">true = initialize</param>
		public void UpdateCharacterTypeUnitReviser(bool isInitialization) {
			// The life bonus is read before and after Update, and the difference is the change.
			// Example: going from 100 to 150 gives +50, and outside initialisation each living
			// chara gets AddHp(50). A change of 0 does nothing.
			var beforeAdditionalLife = (int)this.characterTypeUnitReviser.AdditionalLife;
			this.characterTypeUnitReviser.Update(this);
			var incrementLife = (int)this.characterTypeUnitReviser.AdditionalLife - beforeAdditionalLife;
			if(incrementLife < 0) {
				// 追加ライフが減った場合
				// HP最大値を超えているキャラのHPを処理する
				foreach (var chara in charas) {
					var charaHpMax = chara.GetHpMax();
					if(charaHpMax < chara.GetHp()) {
						chara.AddHp(charaHpMax);
					}
				}
			}
			else if(0 < incrementLife && ! isInitialization) {
				// 初期化以外で追加ライフが増えた場合
				// 生存キャラのHPを増加分だけ増やす
				foreach (var chara in charas) {
					if(chara.IsAlive()) {
						chara.AddHp(incrementLife);
					}
				}			
			}	
		}
        
        public bool IsThereAnySpecialFeaturedChara()
        {
            // True when at least one living chara has a valid special feature.
            var specialFeaturedCharas = GetAliveCharas ().FindAll (x => x.IsValidSpecialFeature ());
            return specialFeaturedCharas.Count > 0;
        }

        /// <summary>
        /// 現在のunitが持っているキャラのSlotIDを指定して該当するキャラを取得する
        /// </summary>
        /// <param name="slotID">キャラのSlotID</param>
        public BattleChara GetCharaBySlotID(uint slotID)
        {
            // Logs an error but still returns null when no chara has this slot, so callers must
            // check the result.
            var battleChara = charas.Find (x => x.SlotID == slotID);
            if (battleChara == null) {
                Debug.LogError (string.Format ("chara in SlotID [{0}] is null", slotID));
            }
            return battleChara;			
        }
		
		/// <summary>
		/// 戦闘中に助っ人と入れ替わった場合にHP回復以外のセットアップを行う
		/// </summary>
		/// <param name="helperChara">設定対象の助っ人</param>
		private void SetupCharaAdditionally(BattleChara helperChara)
		{
			// Order matters: the unit and location skill are set first, the leader passive is
			// applied only if allowed, and HP is recovered last.
			var locationSkill = this.GetLocationSkill();
			helperChara.SetUnit(this);
			helperChara.SetLocationSkill(locationSkill);
			// リーダーのパッシブスキルが適用可能な場合
			if(this.leaderPassiveSkill.IsAvailable(helperChara)) {
				helperChara.SetPassiveSkillReviser(this.leaderPassiveSkill);
			}
			
			helperChara.RecoverHp();
		}
	}
}
