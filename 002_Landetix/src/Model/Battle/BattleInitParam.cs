/*
 * Gathers everything a battle needs before it starts: both players, who strikes first, background
 * and weather, loot counts, random seed, music bank and various flags. The constructor is private,
 * so the static builders and Clone are the only way to get an instance. Build turns two UnitData
 * values into players through BuildBattleUnit and decides which unit becomes the user's side A.
 * BuildForThreeContinuousBattle checks three indexed enemy units, builds against the first one and
 * keeps the whole list. BuildForFirstTutorialBattle assembles fixed players from tutorial
 * parameters.
 */
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Battle;
using Landetix.GameComponent.Common;
using Landetix.Model.Character.Trait;
using System;
using System.Collections.Generic;

namespace Landetix.Model.Battle
{
	public class BattleInitParam
	{
		/// <summary>
		/// Only BuildForThreeContinuousBattle sets this. For every other builder it stays null,
		/// which is why GetEnemyThreeUnitDatas then returns null.
		/// </summary>
		private List<ThreeContinuousBattleUnit> enemyThreeUnitDatas;

		public string InitialKey { get; private set; }
		public string ResultKey { get; set; }

		public BattlePlayerBase PlayerA{ get; private set; }
		public BattlePlayerBase PlayerB{ get; private set; }

		public Side FirstAttackingSide{ get; private set; }
		public bool IsReverseAttack{ get; private set; }

		/// <summary>
		/// Maps a loot id to its count. Build fills at most one entry (id 2), and only when a drop
		/// map is given; the tutorial builder leaves it empty. Every builder creates the
		/// dictionary, so GetLootCountAll and Clone can rely on it being non-null.
		/// </summary>
		private Dictionary<uint, uint> lootCounts;

		public uint AreaType{ get; private set; }
		public uint StageType{ get; private set; }

		public WeatherType WeatherType{ get; private set; }

		public bool IsMainUnitBattle{ get; private set; }
		public bool IsWaitSceneTransition{ get; private set; }

		/// <summary>
		/// Stays -1 for the tutorial battle. BattleRandom's constructor treats any negative seed as
		/// a request for an unseeded generator instead of a repeatable one.
		/// </summary>
		private int randomSeed = -1;
		public int RandomSeed{ get{ return randomSeed; } }

		private Scenes _transSceneOnBattleFinished = Scenes.Battle;
		public Scenes TransSceneOnBattleFinished{
			get { return _transSceneOnBattleFinished; }
			set{ _transSceneOnBattleFinished = value; }
		}

		public CharacterData HelperCharacterData{ get; private set; }

		public CharacterData ReplacingLeaderImageCharacterData{ get; private set; }

		public string BattleBGMBankName { get; private set; }

		public bool IsReplay { get; set; }

		// 戦力値
		private uint _battlePowerNum;

		public uint BattlePowerNum {
			get { return _battlePowerNum; }
			set {	_battlePowerNum = value; }
		}

		// 勝利数(戦力値計算専用)
		public uint ConsecutiveWinCount { get; set; }
		// ランクマッチかどうか
		public bool IsRankMatchRival { get; set; }


		// SF他SEグループ分の発動率
		public uint SpecailFeatureFirstAttackProb { get; set; }

		public bool IsAutoMode { get; set; }

		/// <summary>
		/// Kept as a private copy. SetCWFSpecialEffects clones the input and the getter clones
		/// again, so neither the caller's array nor a returned array can change the stored ids. An
		/// empty input is stored as null, so the getter returns either null or a non-empty array.
		/// </summary>
		private uint[] _validCWFSpecialEffectIds;
		public uint[] ValidCWFSpecialEffectIds{
			get { 
				if ( _validCWFSpecialEffectIds != null ) {
					return (uint[])_validCWFSpecialEffectIds.Clone();
				} else {
					return null;
				}
			}
		}

		public void SetNameOfPlayerA( string name ) {
			this.PlayerA.Name = name;
		}

		public void SetNameOfPlayerB( string name ) {
			this.PlayerB.Name = name;
		}

		public void SetSkillGaugeProbDataOfPlayerA( uint[] gaugeRateArray, uint[] weightedProbArray ) {
			this.PlayerA.SetInitialSkillGaugeProbData( gaugeRateArray, weightedProbArray );
		}

		/// <summary>
		/// side is a raw index compared with Side.A and Side.B GetIndex(); any other value throws
		/// before a player is looked up. A missing player also throws, but a slotID with no
		/// character on that player's unit is skipped silently.
		/// </summary>
		public void SetSkillGaugeMax( uint side, uint slotID ) {
			if ( side != Side.A.GetIndex() && side != Side.B.GetIndex() ) {
				throw new System.Exception( string.Format( "side [{0}] is out of range. side must be [{1}] or [{2}]", side, Side.A.GetIndex(), Side.B.GetIndex() ) );
			}

			BattlePlayerBase playerBase = (side == Side.A.GetIndex()) ? this.PlayerA : this.PlayerB;

			if ( playerBase == null ) {
				throw new System.Exception( string.Format( "playerBase of [{0}] is null", side ) );
			}
		
			BattleChara chara = playerBase.GetUnit().GetCharaBySlotID( slotID );
			if ( chara != null ) {
				chara.SetSkillGaugeRate( 1 );
			}
		}

		public void SetCWFSpecialEffects( uint[] validCWFSpecialEffects ) {
			if ( validCWFSpecialEffects == null || validCWFSpecialEffects.Length == 0) {
				_validCWFSpecialEffectIds = null;
				return;
			} else {
				_validCWFSpecialEffectIds = (uint[])validCWFSpecialEffects.Clone();
			}
		}

		public float SceneTransStartTime {
			get { return sceneTransStartTime; }
			set { sceneTransStartTime = value; }
		}

		/// <summary>
		/// Returns a new list, so callers cannot add or remove enemy units, but the
		/// ThreeContinuousBattleUnit objects inside are shared. A null result means this is not a
		/// three-battle setup.
		/// </summary>
		public List<ThreeContinuousBattleUnit> GetEnemyThreeUnitDatas() {
			if ( enemyThreeUnitDatas != null ) {
				return new List<ThreeContinuousBattleUnit>( enemyThreeUnitDatas );
			} else {
				return null;
			}
		}

		public void OverrideWeatherType(WeatherType weatherType) {
			this.WeatherType = weatherType;
		}

		public IBattlePlayerBase PlayerAInterface {
			get { return this.PlayerA; }
		}

		public IBattlePlayerBase PlayerBInterface {
			get { return this.PlayerB; }
		}

		public List<IBattlePlayerBase> GetPlayers() {
			return new List<IBattlePlayerBase>() {
				PlayerAInterface,
				PlayerBInterface
			};
		}

		/// <summary>
		/// Adds up every loot count. When Build got no drop map the dictionary is empty and the
		/// result is 0; a dictionary of {2: 3} gives 3.
		/// </summary>
		public uint GetLootCountAll() {
			uint result = 0;
			foreach ( uint count in lootCounts.Values ) {
				result += count;
			}
			return result;
		}

		/// <summary>
		/// Players, the first-attack side and both character data objects are cloned, and
		/// lootCounts is rebuilt as a new dictionary, so changing them on the copy leaves this
		/// instance alone. Strings and value fields are copied directly.
		/// </summary>
		public BattleInitParam Clone() {
			return new BattleInitParam() {
				PlayerA = (this.PlayerA != null) ? this.PlayerA.Clone() : null,
				PlayerB = (this.PlayerB != null) ? this.PlayerB.Clone() : null,
				FirstAttackingSide = (this.FirstAttackingSide != null) ? this.FirstAttackingSide.Clone() : null,
				IsReverseAttack = this.IsReverseAttack,
				AreaType = this.AreaType,
				StageType = this.StageType,
				WeatherType = this.WeatherType,
				IsMainUnitBattle = this.IsMainUnitBattle,
				IsWaitSceneTransition = this.IsWaitSceneTransition,
				HelperCharacterData = (this.HelperCharacterData != null) ? this.HelperCharacterData.Clone() : null,
				ReplacingLeaderImageCharacterData = (this.ReplacingLeaderImageCharacterData != null) ? this.ReplacingLeaderImageCharacterData.Clone() : null,
				BattleBGMBankName = this.BattleBGMBankName,
				lootCounts = new Dictionary<uint,uint>( this.lootCounts ),
				randomSeed = this.randomSeed,
				ResultKey = this.ResultKey,
				_transSceneOnBattleFinished = this._transSceneOnBattleFinished,
				IsReplay = this.IsReplay,
				_battlePowerNum = this._battlePowerNum,
				ConsecutiveWinCount = this.ConsecutiveWinCount,
				IsRankMatchRival = this.IsRankMatchRival,
				SpecailFeatureFirstAttackProb = this.SpecailFeatureFirstAttackProb,
				IsAutoMode = this.IsAutoMode,
				InitialKey = this.InitialKey,
				sceneTransStartTime = this.sceneTransStartTime
			};
		}

		public class UnitData
		{
			public uint UnitSide{ get; private set; }

			public byte UnitID{ get; private set; }

			public List<CharacterData> UnitCharacters{ get; private set; }

			public byte UnitMainCharacterSlotID{ get; private set; }

			public CharacterData UnitHelperCharacter{ get; private set; }

			public bool IsMainUnit { get; private set; }

			/// <summary>
			/// UnitSide must be 1, 2 or 3 and the list must hold 1 to 5 characters, otherwise this
			/// throws. The list itself is copied, so later edits to the caller's list do not change
			/// this unit, but the CharacterData objects inside are shared.
			/// </summary>
			public UnitData (uint unitSide, byte unitID, List<CharacterData> unitCharacters, byte unitMainCharacterSlotID, CharacterData unitHelperCharacter, bool isMainUnit)
			{
				if ((unitSide != 1) && (unitSide != 2) && (unitSide != 3)) {
					throw new Exception (string.Format ("UnitSide Value [{0}] is not expected. UnitSide must be 1u or 2u", unitSide));
				}
				if (unitCharacters == null) {
					throw new Exception (string.Format ("_UnitCharacters is null"));
				}
				if ((1 > unitCharacters.Count) || (unitCharacters.Count > 5)) {
					throw new Exception (string.Format ("_UnitCharacters.Count [{0}] is not expected. UnitSide must be 1 ~ {1}", unitCharacters.Count, 5));
				}
				this.UnitSide = unitSide;
				this.UnitID = unitID;
				this.UnitCharacters = new List<CharacterData> (unitCharacters);
				this.UnitMainCharacterSlotID = unitMainCharacterSlotID;
				this.UnitHelperCharacter = unitHelperCharacter;
				this.IsMainUnit = isMainUnit;
			}
		}

		/// <summary>
		/// Pairs one enemy unit with its position 1 to 3. The constructor rejects any other
		/// position and a null unit, which BuildForThreeContinuousBattle relies on when it looks up
		/// positions 1, 2 and 3.
		/// </summary>
		public class ThreeContinuousBattleUnit
		{
			public uint Index { get; private set; }
			public UnitData UnitData { get; private set; }

			public ThreeContinuousBattleUnit( uint index, UnitData unitData ) {
				if (1 > index || 3 < index) {
					throw new System.Exception( string.Format( "index [{0}] is not expected. must be [1] ~ [3]", index ) );
				}
				if ( unitData == null ) {
					throw new Exception( "unitData is null" );
				}

				this.Index = index;
				this.UnitData = unitData;
			}
		}

		/// <summary>
		/// The weather arrives as a raw uint and is cast straight to WeatherType, with no check
		/// that the value names a member.
		/// </summary>
		public class BGParam {
			public BGParam ( uint AreaType, uint WeatherType, uint StageType ) {
				this.AreaType = AreaType;
				this.WeatherType = (WeatherType)WeatherType;
				this.StageType = StageType;
			}
			public uint AreaType { get; private set; }
			public WeatherType WeatherType { get; private set; }
			public uint StageType { get; private set; }
		}

		private BattleInitParam ()
		{
		}

		/// <summary>
		/// The unit whose UnitSide is 1 or 3 becomes the user's PlayerA and the other becomes the
		/// enemy PlayerB, so either argument order works. The helper character comes from the
		/// user's unit and IsMainUnitBattle from the enemy's unit. Example: attacking side 2,
		/// defending side 1 and firstAttackSide 2 give PlayerA = defending unit, FirstAttackingSide
		/// = B and IsReverseAttack = false.
		/// </summary>
		public static BattleInitParam Build( string initialKey, UnitData attackingUnitData, UnitData defendingUnitData, uint firstAttackSide, BGParam bgParam, int randomSeed, Dictionary<uint, uint> droppedLootCountMap = null, CharacterData replacingLeaderImageCharacterData = null, string bgmBankName = null ) {
			BattleUnitModel attackingUnitModel = BattleInitParam.BuildBattleUnit( attackingUnitData);
			BattleUnitModel defendingUnitModel = BattleInitParam.BuildBattleUnit( defendingUnitData);
			Side sideA = Side.A;
			Side sideB = Side.B;
			BattleInitParam param = new BattleInitParam ();

			param.InitialKey = initialKey;

			if ( ( attackingUnitData.UnitSide == 1 )||( attackingUnitData.UnitSide == 3 ) ) {
				param.PlayerA = new BattleUserPlayer (attackingUnitModel, sideA);
				param.PlayerB = new BattleEnemyPlayer (defendingUnitModel, sideB);
				param.HelperCharacterData = attackingUnitData.UnitHelperCharacter;
				param.IsMainUnitBattle = defendingUnitData.IsMainUnit;
			} else {
				param.PlayerA = new BattleUserPlayer (defendingUnitModel, sideA);
				param.PlayerB = new BattleEnemyPlayer (attackingUnitModel, sideB);
				param.HelperCharacterData = defendingUnitData.UnitHelperCharacter;
				param.IsMainUnitBattle = attackingUnitData.IsMainUnit;
			}

			param.FirstAttackingSide = ( firstAttackSide == 1 || firstAttackSide == 3 ) ? sideA : sideB;
			// This compares raw side numbers, so it is true whenever they differ. For example,
			// attacking side 1 with firstAttackSide 3 puts side A first and still sets
			// IsReverseAttack.
			param.IsReverseAttack = !( firstAttackSide == attackingUnitData.UnitSide );

			param.lootCounts = new Dictionary<uint, uint> ();
			// Only loot id 2 is copied from the drop map, as 0 when the map lacks it; any other
			// ids in the map are left out.
			if ( null != droppedLootCountMap ) {
				List<uint> lootIDList = new List<uint> ();
				lootIDList.Add( 2 );

				foreach ( uint lootID in lootIDList ) {
					param.lootCounts.Add( lootID, ( droppedLootCountMap.ContainsKey( lootID ) ) ? droppedLootCountMap[lootID] : 0 );
				}
			}

			param.AreaType = bgParam.AreaType;
			param.WeatherType = bgParam.WeatherType;
			param.StageType = bgParam.StageType;

			param.randomSeed = randomSeed;

			param.ReplacingLeaderImageCharacterData = replacingLeaderImageCharacterData;

			param.IsWaitSceneTransition = true;

			param.BattleBGMBankName = bgmBankName;

			return param;
		}

		/// <summary>
		/// Requires exactly three entries with indexes 1, 2 and 3 once each, and the position-1
		/// unit becomes the opening enemy. Passing userUnitData.UnitSide as the first-attack side
		/// makes the user attack first with IsReverseAttack false. Passing no drop map leaves the
		/// loot empty.
		/// </summary>
		public static BattleInitParam BuildForThreeContinuousBattle( string initialKey, UnitData userUnitData, List<ThreeContinuousBattleUnit> enemyThreeUnitDatas, BGParam bgParam, int randomSeed, CharacterData replacingLeaderImageCharacterData, string bgmBankName ) {

			if ( enemyThreeUnitDatas == null || enemyThreeUnitDatas.Count != 3 ) {
				throw new System.Exception( string.Format( "three continuous battle enemy unit List is null or Count is not 3" ) );
			}

			// ID重複チェック
			for ( int i = 1; i <= 3; ++i ) {
				if ( enemyThreeUnitDatas.FindAll( x => x.Index == i ).Count != 1 ) {
					throw new System.Exception( string.Format( "three continuous battle enemy unit index [{0}] is not found or multiple defined", i ) );
				}
			}

			ThreeContinuousBattleUnit enemyStartUnit = enemyThreeUnitDatas.Find( x => x.Index == 1 );

			BattleInitParam param = BattleInitParam.Build( initialKey, userUnitData, enemyStartUnit.UnitData, userUnitData.UnitSide, bgParam, randomSeed, null, replacingLeaderImageCharacterData, bgmBankName );
			param.enemyThreeUnitDatas = new List<ThreeContinuousBattleUnit>( enemyThreeUnitDatas );

			return param;
		}

		/// <summary>
		/// Builds characters directly from ids, levels and gauge rates instead of CharacterData.
		/// Unit ids 0 and 1, area 0, stage 3 and sunny weather are fixed. Both lists must be
		/// non-empty, because each unit's leader slot is taken from its first character.
		/// </summary>
		public static BattleInitParam BuildForFirstTutorialBattle( string initialKey, List<TutorialCharaParam> playerCharaList, List<TutorialCharaParam> enemyCharaList ) {

			// hard code
			List<BattleChara> attackingUnitCharas = new List<BattleChara> ();
			List<BattleChara> defendingUnitCharas = new List<BattleChara> ();

			foreach ( TutorialCharaParam playerChara in playerCharaList ) {
				// The slot id is the entry's position from IndexOf, which finds the first equal
				// entry. An entry equal to an earlier one therefore gets that earlier slot.
				BattleChara newChara = BattleCharaBuilder.BuildByCharacterID( playerChara.characterID, playerChara.characterLevel, playerChara.skillGaugeRate, (uint)playerCharaList.IndexOf( playerChara ) );
				attackingUnitCharas.Add( newChara );
			}
			foreach ( TutorialCharaParam enemyChara in enemyCharaList ) {
				BattleChara newChara = BattleCharaBuilder.BuildByCharacterID( enemyChara.characterID, enemyChara.characterLevel, enemyChara.skillGaugeRate, (uint)enemyCharaList.IndexOf( enemyChara ) );
				defendingUnitCharas.Add( newChara );
			}

			BattleUnitModel attackingUnitModel = new BattleUnitModel( 0, attackingUnitCharas, attackingUnitCharas[0].SlotID );
			BattleUnitModel defendingUnitModel = new BattleUnitModel( 1, defendingUnitCharas, defendingUnitCharas[0].SlotID );

			BattleInitParam param = new BattleInitParam ();

			param.InitialKey = initialKey;

			Side sideA = Side.A;
			param.PlayerA = new BattleUserPlayer (attackingUnitModel, sideA);
			Side sideB = Side.B;
			param.PlayerB = new BattleEnemyPlayer (defendingUnitModel, sideB);
			param.FirstAttackingSide = sideA;

			param.lootCounts = new Dictionary<uint, uint> ();

			param.AreaType = 0;
			param.StageType = 3;
			param.WeatherType = WeatherType.Sunny;

			param.IsReverseAttack = false;

			param.IsWaitSceneTransition = false;

			param.HelperCharacterData = null;

			return param;
		}

		/// <summary>
		/// Converts each CharacterData through BattleCharaBuilder in list order, then wraps the
		/// results with the unit id and main-character slot. The UnitData character list itself is
		/// not modified.
		/// </summary>
		public static BattleUnitModel BuildBattleUnit( UnitData unitData ) {

			Func<List<CharacterData>, List<BattleChara>> buildCharacterList = ( characterDataList ) => {
				List<BattleChara> battleCharas = new List<BattleChara>();
				characterDataList.ForEach( ( characterData ) => {
					battleCharas.Add( BattleCharaBuilder.BuildByCharacterData( characterData ) );
					} );
				return battleCharas;
			};

			BattleUnitModel battleUnit = new BattleUnitModel (
                unitData.UnitID,
                buildCharacterList( unitData.UnitCharacters ),
                unitData.UnitMainCharacterSlotID );

			return battleUnit;
		}

		private float sceneTransStartTime = -1;
	}
}
