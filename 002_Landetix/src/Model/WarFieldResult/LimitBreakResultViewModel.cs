/*
 * Builds the limit-break result for a war field session. It reads the session's save data to find
 * the player's own deployed characters and their remaining life, then wraps each in a
 * LimitBreakResultUserCharacterViewModel. When the war field grants limit-break exp and at least
 * one character can take it, the exp is applied and the list sorted. The exp amount comes from the
 * war field master entry for the session's WarFieldID. ReadFirstCharacterTexture then loads
 * textures for the first levelled-up character in list order.
 */
using System;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MasterData;
using Landetix.Library.Resource;
using Landetix.Model.Character;
using UnityEngine;
using Landetix.GameComponent.Common;
using TeldaRel.Transaction;

namespace Landetix.Model.WarFieldResult
{
	/// <summary>
	/// 限界突破のビューモデル
	/// <para>
	/// 指定したCharacterID群の一紐付け、限界突破の経験値を付与する
	/// </para>
	/// </summary>
	public class LimitBreakResultViewModel
	{
		/// <summary>
		/// The key of the player's own side within the save data's PlayerMap.
		/// </summary>
		private const uint USER_SIDE_ID = 1;
		
		private UserWarFieldSessionDataEntry userWarFieldSession;
		private List<LimitBreakResultUserCharacterViewModel> userCharacterViewModelList = new List<LimitBreakResultUserCharacterViewModel> ();
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="userWarFieldSession">戦場セッション</param>
		public LimitBreakResultViewModel (UserWarFieldSessionDataEntry userWarFieldSession)
		{
			this.userWarFieldSession = userWarFieldSession;
			IResourceCache resourceCache = TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache;
			// Every wrapper is built, capturing each character's pre-exp state, before any exp is
			// added below.
			Dictionary<UserCharacterModel, uint> models = GetUserCharacterModels ();
			foreach (UserCharacterModel userCharacter in models.Keys) {
					userCharacterViewModelList.Add (new LimitBreakResultUserCharacterViewModel (userCharacter, models [userCharacter], resourceCache));
			}
			
			// The list is sorted only when exp was added; otherwise it keeps the dictionary's
			// enumeration order.
			if (CanAddLimitBreakExp ()) {
				AddLimitBreakExp ();
				userCharacterViewModelList.Sort ();
			}
		}

		/// キャラクター一覧
		public List<LimitBreakResultUserCharacterViewModel> UserCharacterViewModelList {
			get{ return userCharacterViewModelList; }
		}
		
		/// <summary>
		/// リザルトで配られる限界突破経験値を取得する
		/// </summary>
		public uint WarFieldRewardExp {
			get {
				// A null session, a missing master entry or a RewardExp with no value all give 0,
				// and 0 makes CanAddLimitBreakExp false.
				if (userWarFieldSession == null) {
					UnityEngine.Debug.LogWarning ("[WarFieldRewardExp] UserWarFieldSession is null.");
					return 0;
				}
				
				WarFieldMaster warFieldMaster = (WarFieldMaster)HeapManager.Get (typeof(WarFieldMaster).ToString ());
				WarFieldMasterEntry warFieldMasterEntry = (WarFieldMasterEntry)warFieldMaster.GetEntry (userWarFieldSession.WarFieldID.ToString ());
				if (warFieldMasterEntry == null) {
					UnityEngine.Debug.LogWarning (string.Format ("[WarFieldRewardExp] WarFieldMaster is null. WarFieldID[{0}]", userWarFieldSession.WarFieldID));
					return 0;
				}
				
				if (!warFieldMasterEntry.RewardExp.HasValue) {
					return 0;
				}
				return warFieldMasterEntry.RewardExp.Value;
			}
		}
		
		/// <summary>
		/// リザルトの時点での出撃キャラクーターを取得する
		/// </summary>
		private Dictionary<UserCharacterModel, uint> GetUserCharacterModels ()
		{
			// Walks PlayerMap, then side USER_SIDE_ID, then Player, Deck and UnitMap. A missing
			// key at any step throws KeyNotFoundException.
			Dictionary<string, object> playerMap = userWarFieldSession.SaveData ["PlayerMap"] as Dictionary<string, object>;
			Dictionary<string, object> userSide = playerMap [USER_SIDE_ID.ToString ()] as Dictionary<string, object>;
			Dictionary<string, object> player = userSide ["Player"] as Dictionary<string, object>;
			Dictionary<string, object> deck = player ["Deck"] as Dictionary<string, object>;
			Dictionary<string, object> unitMap = deck ["UnitMap"] as Dictionary<string, object>;
			UserCharacterBuilder userCharacterBuilder = new UserCharacterBuilder ();
			Dictionary<UserCharacterModel, uint> result = new Dictionary<UserCharacterModel, uint> ();
			// The player's own characters from every unit are merged into one map from character
			// model to CurrentLife.
			foreach (string unitKey in unitMap.Keys) {
				Dictionary<string, object> unit = unitMap [unitKey] as Dictionary<string, object>;
				Dictionary<uint, uint> characters = GetUserCharacters (unit ["CharacterMap"] as Dictionary<string, object>);
				foreach (uint characterID in characters.Keys) {
					UserCharacterModel userCharacter = userCharacterBuilder.BuildByID (characterID);
					result.Add (userCharacter, characters [characterID]);
				}
			}
			return result;
		}
		
		/// <summary>
		/// CharacterMapから助っ人を除いた、自分のキャラクターを取得する
		/// </summary>
		private Dictionary<uint, uint> GetUserCharacters (Dictionary<string, object> characterMaps)
		{
			Dictionary<uint, uint> result = new Dictionary<uint, uint> ();
			foreach (string pos in characterMaps.Keys) {
				Dictionary<string, object> character = characterMaps [pos] as Dictionary<string, object>;
				// Values are parsed from their ToString text, so stored bools and numbers work
				// whether they were kept as strings or as values. Helpers are dropped, and a
				// duplicate ID within one CharacterMap makes Dictionary.Add throw.
				bool isHelper = bool.Parse (character ["IsHelper"].ToString ());
				if (!isHelper) {
					result.Add (uint.Parse (character ["ID"].ToString ()), uint.Parse (character ["CurrentLife"].ToString ()));
				}
			}
			return result;
		}
		
		/// <summary>
		/// 限界突破の経験値が加算できるかどうかを返す
		/// </summary>
		public bool CanAddLimitBreakExp ()
		{
			// WarFieldRewardExp looks up the master on every call, and exp must be above zero
			// before any character is checked.
			if (WarFieldRewardExp > 0) {
				foreach (LimitBreakResultUserCharacterViewModel model in UserCharacterViewModelList) {
					if (model.IsAddExpCharacter) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// 限界突破の経験値の加算を実行する
		/// </summary>
		public void AddLimitBreakExp ()
		{
			// The same exp is passed to every model, and models whose type is not AddExp ignore it
			// inside their own AddLimitBreakExp.
			if (!CanAddLimitBreakExp ()) {
				return;
			}
			foreach (LimitBreakResultUserCharacterViewModel model in UserCharacterViewModelList) {
				model.AddLimitBreakExp (WarFieldRewardExp);
			}
		}
		
		/// <summary>
		/// 経験値加算後に、一番上のレベルアップキャラクターの立ち絵を読む
		/// </summary>
		public void ReadFirstCharacterTexture ()
		{
			// Only the first levelled-up character in list order gets its textures loaded, because
			// the loop stops there.
			foreach (LimitBreakResultUserCharacterViewModel model in userCharacterViewModelList) {
				if (model.IsLevelUp) {
					model.ReadCharacterTexture ();
					break;
				}
			}
		}
	}
}
