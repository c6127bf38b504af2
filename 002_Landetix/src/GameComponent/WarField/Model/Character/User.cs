/*
 * Wraps one character's battle stats for the war field, keeping them in a UserCharacterData
 * snapshot that most User properties read through. Each Initialize overload fills that snapshot.
 * One builds it from a deck entry plus an owned character and takes the instance ID. The other
 * takes ready-made data, uses ID 0 and marks the character as a helper. PostInitialize sets life
 * after the base setup, restoring it from chain data when present. ResetAsHelperCharacter and
 * LoadSaveData swap in a helper's data found through a UserHelperCharacterSelector on the player's
 * GameObject. UserCharacterData stores base stats from four sources and computes effective values
 * on each read. ToSaveData and the dictionary constructor round-trip it.
 */
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.WarField.Model.Chain;
using Landetix.GameComponent.WarField.Model.Player;
using Landetix.Model.Character;
using Landetix.Model.Character.Trait;
using Landetix.Model.City;
using Landetix.Model.Clan;
using Landetix.Model.Friend;
using Landetix.Model.Pvp;
using Landetix.Model.WarField.Loot;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Model.Character {
	/// <summary>
	/// Every property except EffectiveLife dereferences UserCharacterData without a null check, so
	/// one of the Initialize overloads must run before any stat is read.
	/// </summary>
	public class User : CharacterBase {
		/// <summary>
		/// Instance ID of the owned character; stays 0 for characters set up through the helper
		/// overload.
		/// </summary>
		private uint id;
		/// <summary>
		/// Unit and slot position; PostInitialize and the helper methods use this pair as the key
		/// for chain data and for finding a joined helper.
		/// </summary>
		private byte unitID;
		private byte slotID;

		public User () {
		}

		public override uint ID {
			get {
				return id;
			}
		}

		public override uint CharacterID {
			get {
				return UserCharacterData.CharacterID;
			}
		}

		public override string Name {
			get {
				return UserCharacterData.Name;
			}
		}

		public override byte UnitID {
			get {
				return unitID;
			}
		}

		public override byte SlotID {
			get {
				return slotID;
			}
		}

		public override uint AttributeID {
			get {
				return UserCharacterData.AttributeID;
			}
		}

		public override uint BelongingTo {
			get {
				return UserCharacterData.BelongingTo;
			}
		}

		public override ClanModel Clan {
			get {
				return UserCharacterData.Clan;
			}
		}

		public override uint Rarity {
			get {
				return UserCharacterData.Rarity;
			}
		}

		public override uint Lv {
			get {
				return UserCharacterData.Lv;
			}
		}

		public override uint MaxLv {
			get {
				return UserCharacterData.MaxLv;
			}
		}

		public override int ExpForCurrentLv {
			get {
				return UserCharacterData.ExpForCurrentLv;
			}
		}

		public override int MaxExpForCurrentLv {
			get {
				return UserCharacterData.MaxExpForCurrentLv;
			}
		}

		/// <summary>
		/// The only stat getter that tolerates missing data, returning 0. Otherwise the
		/// character-type Life effect is applied on top of UserCharacterData.EffectiveLife, which
		/// already includes the city and boost changes.
		/// </summary>
		public override uint EffectiveLife {
			get {
				if (UserCharacterData == null) {
					return 0;
				}
				return CharacterTypeEffectApplicationModel.ApplyParameterEffect(UserCharacterData.EffectiveLife, CharacterModel.Properties.Life);
			}
		}

		/// <summary>
		/// Atk here is already the snapshot's effective value with city and boost included, so the
		/// character-type effect is the second layer. The base value lives only in
		/// UserCharacterData.Atk.
		/// </summary>
		public override uint EffectiveAtk {
			get {
				return CharacterTypeEffectApplicationModel.ApplyParameterEffect(Atk, CharacterModel.Properties.Attack);
			}
		}

		public override uint EffectiveDef {
			get {
				return CharacterTypeEffectApplicationModel.ApplyParameterEffect(Def, CharacterModel.Properties.Defence);
			}
		}

		public override uint EffectiveWis {
			get {
				return CharacterTypeEffectApplicationModel.ApplyParameterEffect(Wis, CharacterModel.Properties.Wisdom);
			}
		}

		/// <summary>
		/// Returns the snapshot's effective attack, not its base attack; Def and Wis below follow
		/// the same pattern.
		/// </summary>
		public override uint Atk {
			get {
				return UserCharacterData.EffectiveAtk;
			}
		}

		public override uint Def {
			get {
				return UserCharacterData.EffectiveDef;
			}
		}

		public override uint Wis {
			get {
				return UserCharacterData.EffectiveWis;
			}
		}

		/// <summary>
		/// Ranks the value after the character-type effect, whereas UserCharacterData.AtkRank ranks
		/// it without that effect.
		/// </summary>
		public override CharacterParameterRankModel AtkRank {
			get {
				return UserCharacterData.CharacterModel.EnrankValue(EffectiveAtk);
			}
		}

		public override CharacterParameterRankModel DefRank {
			get {
				return UserCharacterData.CharacterModel.EnrankValue(EffectiveDef);
			}
		}

		public override CharacterParameterRankModel WisRank {
			get {
				return UserCharacterData.CharacterModel.EnrankValue(EffectiveWis);
			}
		}

		public override uint BattleAIID {
			get {
				return UserCharacterData.BattleAIID;
			}
		}

		public override uint JobID {
			get {
				return UserCharacterData.JobID;
			}
		}

		public override uint MaxBtlSklGauge {
			get {
				return UserCharacterData.MaxBtlSklGauge;
			}
		}

		public override TraitModel Trait {
			get {
				return UserCharacterData.Trait;
			}
		}

		public override IResistance Resistance {
			get {
				return UserCharacterData.Resistance;
			}
		}

		public override List<AbnormalStateID> AbnormalStateAttacks {
			get {
				return UserCharacterData.AbnormalStateAttacks;
			}
		}

		public override uint Luck {
			get {
				return UserCharacterData.Luck;
			}
		}

		public override uint CurrentCharacterTypeID {
			get {
				return UserCharacterData.CurrentCharacterTypeID;
			}
		}

		public override int CurrentCharacterTypeMaturity {
			get {
				return UserCharacterData.CurrentCharacterTypeMaturity;
			}
		}

		/// <summary>
		/// Null until Initialize runs; ResetAsHelperCharacter and LoadSaveData can later replace it
		/// with a helper's data while id, unitID and slotID stay the same.
		/// </summary>
		public UserCharacterData UserCharacterData { get; private set; }

		/// <summary>
		/// Owned-character setup: the ID comes from the character instance, the position from the
		/// deck entry, and loot reservations start empty. IsHelper is left as the parameterless
		/// Initialize leaves it.
		/// </summary>
		public void Initialize (UserDeckCharacterDataEntry userDeckCharacter,
		                        UserCharacterModel userCharacterModel,
		                        CityModel.PowerUpParams? cityPowerUpParams,
		                        List<IUserWarFieldParameterBoostSettingData> parameterBoostSettings)
		{
			Initialize();
			id = userCharacterModel.InstanceID;
			unitID = userDeckCharacter.UnitID;
			slotID = userDeckCharacter.SlotID;
			UserCharacterData = new UserCharacterData(userDeckCharacter, userCharacterModel, cityPowerUpParams, parameterBoostSettings);
			reservedLoots = new List<ILootModel>();
		}

		/// <summary>
		/// Helper setup from prepared data: there is no owned instance, so id is 0 and IsHelper is
		/// set to true.
		/// </summary>
		public void Initialize (UserCharacterData userCharacterData, byte unitID, byte slotID)
		{
			Initialize();
			id = 0;
			this.unitID = unitID;
			this.slotID = slotID;
			UserCharacterData = userCharacterData;
			reservedLoots = new List<ILootModel>();
			IsHelper = true;
		}

		/// <summary>
		/// MaxLife takes the snapshot's EffectiveLife (city and boost only), while CurrentLife
		/// starts from this class's EffectiveLife, which also applies the character-type effect. A
		/// matching chain entry then overrides the current life.
		/// </summary>
		public override void PostInitialize (IWarField warField, IPlayer player, IDeck deck, IUnit unit, WarFieldChainData chainData)
		{
			base.PostInitialize(warField, player, deck, unit, chainData);
			MaxLife = UserCharacterData == null ? 0 : UserCharacterData.EffectiveLife;
			CurrentLife = EffectiveLife;
			// Only an entry for this exact unit and slot carries life over; otherwise the starting
			// value stays. LastLife is copied afterwards so it mirrors whichever value won.
			if (chainData != null) {
				WarFieldChainCharacterData chainCharacterData = chainData.GetCharacterData(UnitID, SlotID);
				if (chainCharacterData != null) {
					CurrentLife = chainCharacterData.Life;
				}
			}
			LastLife = CurrentLife;
		}

		/// <summary>
		/// Returns false, leaving this character unchanged, when the player has no selector among
		/// its children or the selector offers no helper. On success the data is swapped, life
		/// refills to the helper's full MaxLife, and the join is recorded. The statistic step
		/// expects the player to be a Player.User.
		/// </summary>
		public override bool ResetAsHelperCharacter ()
		{
			IPlayer userPlayer = player;
			UserHelperCharacterSelector selector = player.GetGameObject().GetComponentInChildren<UserHelperCharacterSelector>();
			if (selector == null) {
				return false;
			}
			UserHelperCharacter helperCharacter = selector.SelectUserHelperCharacter();
			if (helperCharacter == null) {
				return false;
			}
			// Records the helper at this unit and slot, which is the pair LoadSaveData later
			// passes to FindUserHelperCharacterJoinedUnit.
			helperCharacter.JoinUnit(unitID, slotID);
			UserCharacterData selectedUserCharacterData = helperCharacter.UserCharacterData;
			UserCharacterData = selectedUserCharacterData;
			MaxLife = UserCharacterData.EffectiveLife;
			CurrentLife = MaxLife;
			LastLife = CurrentLife;
			IsHelper = true;
			(userPlayer as Player.User).Statistic.RecordHelperJoin(helperCharacter.Index, UnitID, SlotID);
			return true;
		}

		/// <summary>
		/// Does nothing beyond the base load unless the save has an "IsHelper" key. This lookup
		/// uses GetComponent on the player object itself and creates and initializes a selector
		/// when none exists. A helper found at this position replaces the data even when IsHelper
		/// is false. A missing helper throws only when IsHelper is true.
		/// </summary>
		public override void LoadSaveData (Dictionary<string, object> saveData) {
			base.LoadSaveData(saveData);
			if (saveData.ContainsKey("IsHelper")) {
				// The value goes through ToString, so a stored bool or a "true"/"False" string
				// both parse, and any other text throws a FormatException.
				IsHelper = bool.Parse(saveData["IsHelper"].ToString());
				UserHelperCharacterSelector selector = player.GetGameObject().GetComponent<UserHelperCharacterSelector>();
				if (selector == null) {
					selector = player.GetGameObject().AddComponent<UserHelperCharacterSelector>();
					selector.Initialize(player);
				}
				UserHelperCharacter helperCharacter = selector.FindUserHelperCharacterJoinedUnit(unitID, slotID);
				if (helperCharacter == null) {
					if (IsHelper) {
						throw new System.Exception (string.Format ("Invalid session. HelperCharacter not exists."));
					}
				} else {
					UserCharacterData userCharacterData = helperCharacter.UserCharacterData;
					UserCharacterData = userCharacterData;
				}
			}
		}
	}

	/// <summary>
	/// Holds base stats captured from an owned character, a friend, a PvP opponent or a save
	/// dictionary. Name, clan, rarity and similar values are read live from the character master
	/// and model. Effective values add a city percentage and a boost amount to the stored base each
	/// time they are read.
	/// </summary>
	public class UserCharacterData {
		private Landetix.Dao.MasterData.CharacterMasterEntry characterMaster;
		private CharacterModel characterModel;
		/// <summary>
		/// Only the owned-character constructor fills this from the caller's settings; the friend,
		/// PvP and save constructors leave it empty.
		/// </summary>
		private List<IUserWarFieldParameterBoostSettingData> parameterBoostSettings;

		public UserCharacterData (UserDeckCharacterDataEntry userDeckCharacter,
		                          UserCharacterModel userCharacterModel,
		                          CityModel.PowerUpParams? cityPowerUpParams,
		                          List<IUserWarFieldParameterBoostSettingData> parameterBoostSettings)
		{
			// characterModel is assigned first because FilterParameterBoostSettings reads its clan
			// and attribute.
			characterModel = userCharacterModel.CharacterModel;
			characterMaster = characterModel.CharacterMaster;
			CityPowerUpParams = cityPowerUpParams;
			CharacterID = userCharacterModel.CharacterID;
			Lv = userCharacterModel.CharacterLevel;
			ExpForCurrentLv = (int)userCharacterModel.CharacterExpOfCurrentLevel;
			MaxExpForCurrentLv = (int)userCharacterModel.RequiredCharacterExpDiffOfCurrentLevel;
			Life = userCharacterModel.Life;
			Atk = userCharacterModel.Attack;
			Def = userCharacterModel.Defense;
			Wis = userCharacterModel.Wisdom;
			Luck = userCharacterModel.Luck;
			Trait = userCharacterModel.TraitModel;
			LuckLifeBonus = characterModel.GetLuckLifeBonusOfLuck(Luck);
			// Filtering before UpdateCharacterBoostModel means only boosts matching this
			// character's clan and attribute reach the model. The boost getters later rely on that
			// model.
			this.parameterBoostSettings = FilterParameterBoostSettings(parameterBoostSettings);
			characterModel.UpdateCharacterBoostModel(this.parameterBoostSettings);
			CurrentCharacterTypeID = userCharacterModel.CurrentCharacterTypeID;
			CurrentCharacterTypeMaturity = (int)userCharacterModel.CharacterTypeMaturity;
			MaturedCharacterTypeIDs = userCharacterModel.MaturedCharacterTypeIDs;
			MaxLv = userCharacterModel.CharacterMaxLevel;
		}

		/// <summary>
		/// Friend copy: the experience fields and maturity are set to -1 because the friend model
		/// supplies no such values.
		/// </summary>
		public UserCharacterData (FriendCharacterModel friendCharacterModel,
		                          CityModel.PowerUpParams? cityPowerUpParams)
		{
			characterModel = friendCharacterModel.CharacterModel;
			characterMaster = characterModel.CharacterMaster;
			CityPowerUpParams = cityPowerUpParams;
			CharacterID = friendCharacterModel.CharacterID;
			Lv = friendCharacterModel.CharacterLevel;
			ExpForCurrentLv = -1; // Does not apply
			MaxExpForCurrentLv = -1; // Does not apply
			Life = friendCharacterModel.Life;
			Atk = friendCharacterModel.Attack;
			Def = friendCharacterModel.Defense;
			Wis = friendCharacterModel.Wisdom;
			Luck = friendCharacterModel.Luck;
			List<uint> innateTraitIds = friendCharacterModel.TraitModel.InnateTraitIDs;					// 先天の特性
			List<uint> inheritedTraitIds = friendCharacterModel.TraitModel.InheritedTraitIDs;			// 後天の特性
			// Builds a new TraitModel from the friend's trait IDs rather than keeping the friend's
			// own instance.
			Trait = TraitModelBuilder.BuildByTraitIDs (innateTraitIds, inheritedTraitIds);
			LuckLifeBonus = characterModel.GetLuckLifeBonusOfLuck(Luck);
			// NOTE: 友達の Life は増強基礎パラメータが織り込まれた値なので何もしない
			parameterBoostSettings = new List<IUserWarFieldParameterBoostSettingData> ();
			CurrentCharacterTypeID = friendCharacterModel.CurrentCharacterTypeID;
			CurrentCharacterTypeMaturity = -1; // Does not apply
			MaturedCharacterTypeIDs = friendCharacterModel.MaturedCharacterTypeIDs;
			MaxLv = friendCharacterModel.CharacterMaxLevel;
		}

		/// <summary>
		/// PvP copy: the character ID comes from the character model rather than the opponent
		/// object, and the opponent's TraitModel instance is kept as is.
		/// </summary>
		public UserCharacterData (PvpOpponentCharacter pvpOpponentCharacter,
		                          CityModel.PowerUpParams? cityPowerUpParams)
		{
			characterModel = pvpOpponentCharacter.CharacterModel;
			characterMaster = characterModel.CharacterMaster;
			CityPowerUpParams = cityPowerUpParams;
			CharacterID = characterModel.CharacterID;
			Lv = pvpOpponentCharacter.Lv;
			ExpForCurrentLv = -1; // Does not apply
			MaxExpForCurrentLv = -1; // Does not apply
			Life = pvpOpponentCharacter.Life;
			Atk = pvpOpponentCharacter.Atk;
			Def = pvpOpponentCharacter.Def;
			Wis = pvpOpponentCharacter.Wis;
			Luck = pvpOpponentCharacter.Luck;
			Trait = pvpOpponentCharacter.Trait;
			LuckLifeBonus = characterModel.GetLuckLifeBonusOfLuck(Luck);
			// NOTE: 対人戦の敵の Life は増強基礎パラメータが織り込まれた値なので何もしない
			parameterBoostSettings = new List<IUserWarFieldParameterBoostSettingData> ();
			CurrentCharacterTypeID = pvpOpponentCharacter.CurrentCharacterTypeID;
			CurrentCharacterTypeMaturity = -1; // Does not apply
			MaturedCharacterTypeIDs = pvpOpponentCharacter.MaturedCharacterTypeIDs;
			MaxLv = pvpOpponentCharacter.MaxLv;
		}

		/// <summary>
		/// The seven base stat keys are required and throw KeyNotFoundException when absent; every
		/// other key is optional with a fallback. Each value is parsed through ToString, so numbers
		/// stored as any type load.
		/// </summary>
		public UserCharacterData (Dictionary<string, object> saveData, Dictionary<uint, CityModel.PowerUpParams> cityPowerUpParamMap) {
			CharacterID = uint.Parse(saveData["CharacterID"].ToString());
			Lv = uint.Parse(saveData["Lv"].ToString());
			Life = uint.Parse(saveData["Life"].ToString());
			Atk = uint.Parse(saveData["Atk"].ToString());
			Def = uint.Parse(saveData["Def"].ToString());
			Wis = uint.Parse(saveData["Wis"].ToString());
			Luck = uint.Parse(saveData["Luck"].ToString());

			// The model is rebuilt from master data by ID, so name, clan, resistance and innate
			// traits come from master data, not from the save.
			CharacterBuilder characterBuilder = new CharacterBuilder();
			CharacterModel characterModel = characterBuilder.BuildByCharacterID(CharacterID);

			// A "CityPowerUpParams" key in the save wins even when its value is null or not a
			// dictionary; the bonus then stays null and the attribute map is never consulted. For
			// example, a saved null gives no city bonus even if the map has an entry for this
			// attribute.
			CityPowerUpParams = null;
			if (saveData.ContainsKey("CityPowerUpParams")) {
				Dictionary<string, object> cityPowerUpParams = saveData["CityPowerUpParams"] as Dictionary<string, object>;
				if (cityPowerUpParams != null) {
					// All four fields of the struct are parsed from the nested dictionary before
					// it is used, and a missing one throws.
					CityModel.PowerUpParams powerUpParams;
					powerUpParams.HP = float.Parse(cityPowerUpParams["HP"].ToString());
					powerUpParams.Atk = float.Parse(cityPowerUpParams["Atk"].ToString());
					powerUpParams.Def = float.Parse(cityPowerUpParams["Def"].ToString());
					powerUpParams.Int = float.Parse(cityPowerUpParams["Int"].ToString());
					Debug.LogWarning("powerUp: " + powerUpParams.Atk + " : " + powerUpParams.Def + " : " + powerUpParams.Int);
					CityPowerUpParams = powerUpParams;
				}
			} else if (cityPowerUpParamMap != null && cityPowerUpParamMap.ContainsKey (characterModel.AttributeID)) {
				CityPowerUpParams = cityPowerUpParamMap [characterModel.AttributeID];
			}

			this.characterModel = characterModel;
			characterMaster = characterModel.CharacterMaster;
			LuckLifeBonus = characterModel.GetLuckLifeBonusOfLuck(Luck);
			// Innate traits come from the master model and only inherited traits from the save,
			// which matches what ToSaveData writes.
			List<uint> innateTraitIds = new List<uint> ();
			characterModel.TraitModel.InnateTraits.ForEach ((trait) => {
				innateTraitIds.Add (trait.ID);
			});
			List<uint> inheritedTraitIds = new List<uint>();
			if (saveData.ContainsKey("InheritedTraitIDs")) {
				List<object> inheritedTraitIdsObjList = saveData ["InheritedTraitIDs"] as List<object>;
				if (inheritedTraitIdsObjList != null) {
					inheritedTraitIdsObjList.ForEach((traitIDObj) => {
						inheritedTraitIds.Add (uint.Parse (traitIDObj.ToString ()));
					});
				}
			}
			Trait = TraitModelBuilder.BuildByTraitIDs (innateTraitIds, inheritedTraitIds);
			parameterBoostSettings = new List<IUserWarFieldParameterBoostSettingData> ();
			// Fallbacks for older saves: the type becomes the master's type, the experience fields
			// and maturity become -1, and MaxLv becomes EnhancementLevelMax.
			if (saveData.ContainsKey ("CurrentCharacterTypeID")) {
				CurrentCharacterTypeID = uint.Parse (saveData ["CurrentCharacterTypeID"].ToString ());
			} else {
				CurrentCharacterTypeID = characterModel.CharacterTypeID;
			}
			MaturedCharacterTypeIDs = new List<uint> ();
			if (saveData.ContainsKey ("MaturedCharacterTypeIDs") && saveData ["MaturedCharacterTypeIDs"] != null) {
				// The list must be a List<object>; any other collection type fails the cast
				// silently and leaves an empty list.
				IList<object> maturedCharacterTypeIDList = saveData ["MaturedCharacterTypeIDs"] as List<object>;
				if (maturedCharacterTypeIDList != null) {
					foreach (object maturedCharacterTypeID in maturedCharacterTypeIDList) {
						MaturedCharacterTypeIDs.Add(uint.Parse (maturedCharacterTypeID.ToString ()));
					}
				}
			}
			if (saveData.ContainsKey ("ExpForCurrentLv")) {
				ExpForCurrentLv = int.Parse (saveData ["ExpForCurrentLv"].ToString ());
			} else {
				ExpForCurrentLv = -1;
			}
			if (saveData.ContainsKey ("MaxExpForCurrentLv")) {
				MaxExpForCurrentLv = int.Parse (saveData ["MaxExpForCurrentLv"].ToString ());
			} else {
				MaxExpForCurrentLv = -1;
			}
			if (saveData.ContainsKey ("CurrentCharacterTypeMaturity")) {
				CurrentCharacterTypeMaturity = int.Parse (saveData ["CurrentCharacterTypeMaturity"].ToString ());
			} else {
				CurrentCharacterTypeMaturity = -1;
			}
			if (saveData.ContainsKey ("MaxLv")) {
				MaxLv = uint.Parse (saveData ["MaxLv"].ToString ());
			} else {
				MaxLv = characterModel.EnhancementLevelMax;
			}
		}

		public CharacterModel CharacterModel {
			get {
				return characterModel;
			}
		}

		public CityModel.PowerUpParams? CityPowerUpParams { get; set; }

		public uint CharacterID { get; private set; }

		public string Name {
			get {
				return characterMaster.Name;
			}
		}

		public uint AttributeID {
			get {
				return characterMaster.AttributeID;
			}
		}

		public uint BelongingTo {
			get {
				return characterMaster.BelongingTo;
			}
		}

		public ClanModel Clan {
			get {
				return characterModel.ClanModel;
			}
		}

		public uint Rarity {
			get {
				return characterMaster.Rarity;
			}
		}

		public uint Lv { get; private set; }

		public uint MaxLv { get; private set; }

		public int ExpForCurrentLv { get; private set; }

		public int MaxExpForCurrentLv { get; private set; }

		public uint Life { get; private set; }

		public uint LuckLifeBonus { get; private set; }

		/// <summary>
		/// Example: Life 1000 with city HP 15 gives a rate of 0.15 and a city amount of 150. With a
		/// boost amount of 50, the result is 1200.
		/// </summary>
		public uint EffectiveLife {
			get {
				return (uint)(this.Life + GetAmountOfMaxLifeChange());
			}
		}

		public uint EffectiveAtk {
			get {
				return (uint)(this.Atk + GetAmountOfAtkChange());
			}
		}

		public uint EffectiveDef {
			get {
				return (uint)(this.Def + GetAmountOfDefChange());
			}
		}

		public uint EffectiveWis {
			get {
				return (uint)(this.Wis + GetAmountOfWisChange());
			}
		}

		public uint Atk { get; private set; }

		public uint Def { get; private set; }

		public uint Wis { get; private set; }

		/// <summary>
		/// Ranks the effective value without the character-type effect; User's rank properties rank
		/// the value after that effect.
		/// </summary>
		public CharacterParameterRankModel AtkRank {
			get {
				return characterModel.EnrankValue(EffectiveAtk);
			}
		}

		public CharacterParameterRankModel DefRank {
			get {
				return characterModel.EnrankValue(EffectiveDef);
			}
		}

		public CharacterParameterRankModel WisRank {
			get {
				return characterModel.EnrankValue(EffectiveWis);
			}
		}

		public uint BattleAIID {
			get {
				// 本当は BattleAIID を Chara_m から持ってくるはずだが、今はマスターデータが無いので MaxValue を返す
				return uint.MaxValue;
			}
		}

		public uint JobID {
			get {
				return characterMaster.JobID;
			}
		}

		public uint MaxBtlSklGauge {
			get {
				return characterMaster.BattleSkillGaugeMax;
			}
		}

		public TraitModel Trait { get; private set; }

		public IResistance Resistance {
			get {
				return characterModel.ResistanceModel;
			}
		}

		public List<AbnormalStateID> AbnormalStateAttacks {
			get {
				// 本当は AbnormalStateAttacks を Chara_m から持ってくるはずだが、今はマスターデータが無いので null を返す
				return null;
			}
		}

		public uint Luck { get; private set; }

		public uint CurrentCharacterTypeID { get; private set; }

		public int CurrentCharacterTypeMaturity { get; private set; }

		public IList<uint> MaturedCharacterTypeIDs { get; private set; }

		/// <summary>
		/// The city amount is truncated to int before the boost is added. Example: Atk 333 at 10%
		/// gives 33.3, which contributes 33.
		/// </summary>
		private int GetAmountOfMaxLifeChange () {
			int amountOfParamChangeDeriveFromCity = (int)GetAmountOfMaxLifeChangeDeriveFromCity();
			// The boost amount comes from the character model's boost state, which only the
			// owned-character constructor updates here.
			int amountOfParamChangeDeriveFromBoost = characterModel.GetBoostAmountOfLife(Life);
			return amountOfParamChangeDeriveFromCity + amountOfParamChangeDeriveFromBoost;
		}

		private int GetAmountOfAtkChange () {
			int amountOfParamChangeDeriveFromCity = (int)GetAmountOfAtkChangeDeriveFromCity();
			int amountOfParamChangeDeriveFromBoost = characterModel.GetBoostAmountOfAtk(Atk);
			return amountOfParamChangeDeriveFromCity + amountOfParamChangeDeriveFromBoost;
		}

		private int GetAmountOfDefChange () {
			int amountOfParamChangeDeriveFromCity = (int)GetAmountOfDefChangeDeriveFromCity();
			int amountOfParamChangeDeriveFromBoost = characterModel.GetBoostAmountOfDef(Def);
			return amountOfParamChangeDeriveFromCity + amountOfParamChangeDeriveFromBoost;
		}

		private int GetAmountOfWisChange () {
			int amountOfParamChangeDeriveFromCity = (int)GetAmountOfWisChangeDeriveFromCity();
			int amountOfParamChangeDeriveFromBoost = characterModel.GetBoostAmountOfWis(Wis);
			return amountOfParamChangeDeriveFromCity + amountOfParamChangeDeriveFromBoost;
		}

		private float GetAmountOfMaxLifeChangeDeriveFromCity () {
			// City values are percentages: HP 15 means +15% of base life. With no city parameters
			// the rate is 0, so the city part contributes nothing.
			float rate = CityPowerUpParams == null ? 0 : CityPowerUpParams.Value.HP * 0.01f;
			float amount = GetAmountOfParamChangeDeriveFromCity(Life, rate);
			return amount;
		}

		private float GetAmountOfAtkChangeDeriveFromCity () {
			float rate = CityPowerUpParams == null ? 0 : CityPowerUpParams.Value.Atk * 0.01f;
			float amount = GetAmountOfParamChangeDeriveFromCity(Atk, rate);
			return amount;
		}

		private float GetAmountOfDefChangeDeriveFromCity () {
			float rate = CityPowerUpParams == null ? 0 : CityPowerUpParams.Value.Def * 0.01f;
			float amount = GetAmountOfParamChangeDeriveFromCity(Def, rate);
			return amount;
		}

		private float GetAmountOfWisChangeDeriveFromCity () {
			float rate = CityPowerUpParams == null ? 0 : CityPowerUpParams.Value.Int * 0.01f;
			float amount = GetAmountOfParamChangeDeriveFromCity(Wis, rate);
			return amount;
		}

		/// <summary>
		/// Multiplies the base by the rate; the base is always the stored value, never an
		/// already-effective one.
		/// </summary>
		private float GetAmountOfParamChangeDeriveFromCity (uint baseValue, float rate) {
			float amount = (float)baseValue * rate;
			return amount;
		}

		/// <summary>
		/// A null list yields an empty one. A null ClanID or AttributeID matches any character, and
		/// each non-null one must equal this character's value. Example: a boost with ClanID 3 is
		/// skipped for a clan-5 character, whatever its attribute.
		/// </summary>
		private List<IUserWarFieldParameterBoostSettingData> FilterParameterBoostSettings(List<IUserWarFieldParameterBoostSettingData> parameterBoostSettings) {
			if (parameterBoostSettings == null) {
				return new List<IUserWarFieldParameterBoostSettingData>();
			}
			List<IUserWarFieldParameterBoostSettingData> filteredParameterBoostSettings = new List<IUserWarFieldParameterBoostSettingData>();
			foreach (IUserWarFieldParameterBoostSettingData parameterBoost in parameterBoostSettings) {
				if (parameterBoost.ClanID != null) {
					if (parameterBoost.ClanID.Value != characterModel.ClanModel.ID) {
						continue;
					}
				}
				if (parameterBoost.AttributeID != null) {
					// The attribute on the character is cast to byte before the comparison.
					if (parameterBoost.AttributeID.Value != (byte)characterModel.AttributeID) {
						continue;
					}
				}
				filteredParameterBoostSettings.Add(parameterBoost);
			}
			return filteredParameterBoostSettings;
		}

		/// <summary>
		/// Writes the keys the dictionary constructor reads. City parameters are written only when
		/// requested. With none present, an explicit null is written, and on reload that null
		/// blocks the attribute-map fallback.
		/// </summary>
		public virtual Dictionary<string, object> ToSaveData (bool saveCityPowerUpParams = false) {
			Dictionary<string, object> saveData = new Dictionary<string, object>();
			saveData["CharacterID"] = this.CharacterID;
			saveData["Lv"] = this.Lv;
			saveData["Life"] = this.Life;
			saveData["Atk"] = this.Atk;
			saveData["Def"] = this.Def;
			saveData["Wis"] = this.Wis;
			saveData["Luck"] = this.Luck;
			if (saveCityPowerUpParams) {
				if (CityPowerUpParams != null) {
					Dictionary<string, object> cityPowerUpParams = new Dictionary<string, object> ();
					cityPowerUpParams ["HP"] = CityPowerUpParams.Value.HP;
					cityPowerUpParams ["Atk"] = CityPowerUpParams.Value.Atk;
					cityPowerUpParams ["Def"] = CityPowerUpParams.Value.Def;
					cityPowerUpParams ["Int"] = CityPowerUpParams.Value.Int;
					saveData ["CityPowerUpParams"] = cityPowerUpParams;
				} else {
					saveData ["CityPowerUpParams"] = null;
				}
			}
			// Only inherited traits are saved because innate ones are rebuilt from master data on
			// load; the key is omitted when there are none.
			List<object> inheritedTraitIds = new List<object> ();
			TraitModel traitModel = Trait;
			traitModel.InheritedTraits.ForEach((trait) => {
				inheritedTraitIds.Add (trait.ID);
			});
			if (inheritedTraitIds.Count > 0) {
				saveData ["InheritedTraitIDs"] = inheritedTraitIds;
			}
			saveData["CurrentCharacterTypeID"] = CurrentCharacterTypeID;
			// IDs are boxed into a List<object> so that the loader's "as List<object>" cast
			// succeeds.
			IList <object> maturedCharacterTypeIDs = new List<object> ();
			foreach (uint maturedCharacterTypeID in MaturedCharacterTypeIDs) {
				maturedCharacterTypeIDs.Add (maturedCharacterTypeID);
			}
			saveData["MaturedCharacterTypeIDs"] = maturedCharacterTypeIDs;
			saveData["ExpForCurrentLv"] = ExpForCurrentLv;
			saveData["MaxExpForCurrentLv"] = MaxExpForCurrentLv;
			saveData["CurrentCharacterTypeMaturity"] = CurrentCharacterTypeMaturity;
			saveData["MaxLv"] = MaxLv;
			return saveData;
		}
	}
}
