/*
 * Holds two pieces of battle setup data. BattlePawnResourceInfo is an inspector-filled entry that
 * finds a pawn's mesh and material under Resources by name and quality, caching each loaded asset
 * per quality. BattleGameInfo is the scene singleton that stores the init param, builds the battle
 * logic from it in Init, and holds the serialized units and per-side pawn templates. Other code
 * asks it for resource entries, pawn templates by side and attribute, the attributes in play, the
 * largest squad size and the combined squad list.
 */
using System.Collections.Generic;
using UnityEngine;
using Landetix.Model.Battle;

namespace Landetix.GameComponent.Battle
{
    /// <summary>
    /// 戦闘内ペーン情報格納クラス(サブ)
    /// </summary>
    [System.Serializable]
    public class BattlePawnResourceInfo
    {
        //************************************************
        // インスペクタで設定を指定する項目
        //************************************************
        public bool isFriend;
        /// <summary>
        /// Together with isFriend, this forms the lookup key for GetResourceInfo, where the first
        /// matching entry wins.
        /// </summary>
        public PawnAttribute attribute;
        public string meshName;     //Resources/Meshes/Battle/Pawns/Import/の中からメッシュの名前を記入
        public string materialName; //Resources/Materials/Battle/Pawns/の中から　 マテリアルの名前を記入

        //************************************************
        // メッシュリソース
        //************************************************
        private static readonly string MeshBaseDirectory = "Meshes/Battle/Pawns/Import";
        private Mesh meshNormalCache;
        private Mesh meshLowCache;
        /// <summary>
        /// Builds the path from base directory, quality folder and suffix. With meshName "Pawn01",
        /// a low request loads "Meshes/Battle/Pawns/Import/Low/Pawn01_low" and a normal one loads
        /// ".../Normal/Pawn01".
        /// </summary>
        public Mesh LoadMesh(bool isLowMesh)
        {
            // Each quality has its own cache slot, and only a non-null cached mesh skips the load.
            if (isLowMesh && meshLowCache != null)
            {
                return meshLowCache;
            }
            if (isLowMesh == false && meshNormalCache != null)
            {
                return meshNormalCache;
            }

            string dir = isLowMesh ? "/Low" : "/Normal";
            string suffix = isLowMesh ? "_low" : string.Empty;
            string path = MeshBaseDirectory + dir + @"/" + meshName + suffix;
            Mesh mesh = Resources.Load(path) as Mesh;
            // A failed load is logged and still returned as null. The null is cached, but because
            // the checks above need a non-null value, the next call tries to load again.
            if (mesh == null)
            {
                Debug.LogError(string.Format("failed to LoadMesh ({0})", path));
            }
            if (isLowMesh)
            {
                this.meshLowCache = mesh;
            }
            else
            {
                this.meshNormalCache = mesh;
            }
            return mesh;
        }

        //************************************************
        // マテリアルリソース
        //************************************************
        private static readonly string MaterialBaseDirectory = "Materials/Battle/Pawns";
        private Material matNormalCache;
        private Material matLowCache;
        /// <summary>
        /// Same scheme as LoadMesh under the materials base directory: materialName "Pawn01" at low
        /// quality loads "Materials/Battle/Pawns/Low/Pawn01_low".
        /// </summary>
        public Material LoadMaterial(bool isLowMaterail)
        {
            if (isLowMaterail && matLowCache != null)
            {
                return matLowCache;
            }
            if (isLowMaterail == false && matNormalCache != null)
            {
                return matNormalCache;
            }

            string dir = isLowMaterail ? "/Low" : "/Normal";
            string suffix = isLowMaterail ? "_low" : string.Empty;
            string path = MaterialBaseDirectory + dir + @"/" + materialName + suffix;
            Material mat = Resources.Load(path) as Material;
            // On failure it logs, returns null and leaves the next call to retry, as with meshes.
            if (mat == null)
            {
                Debug.LogError(string.Format("failed to LoadMaterial ({0})", path));
            }

            if (isLowMaterail)
            {
                this.matLowCache = mat;
            }
            else
            {
                this.matNormalCache = mat;
            }

            return mat;
        }
    }

    /// <summary>
    /// 戦闘ゲーム情報Mono
    /// </summary>
    public class BattleGameInfo : BattleSceneSingletonBase<BattleGameInfo>
    {
        //*****************************************
        //  画面用変数
        //*****************************************
        private bool isFinishedPrologueTransition = false; //　プロローグ後のキャラクター登場演出が終了しているかどうかか
		
		public bool IsFinishedPrologueTransition
		{
			get
			{
                return isFinishedPrologueTransition;
			}
			set
			{
                isFinishedPrologueTransition = value;
			}
        }
		/// <summary>
		/// A public field, so it can be written directly, while IsLoadingCompleted below only reads
		/// it.
		/// </summary>
		public bool isLoadingCompleted = false;



        //*****************************************
        //  戦闘システム側変数
        //*****************************************
        public BattleInitParam initParam { get; protected set; }

        /// <summary>
        /// 戦闘スキップ中かどうか
        /// </summary>
        public bool IsBattleSkip { get; set; }

        public BattleResult result;

        /// <summary>
        /// 戦闘ロジック。BattleInitParamを元に新しく作成される。
        /// </summary>
        public IBattle battle { get; private set; }

        /// <summary>
        /// Rebuilt on each Init from the battle type and the replay flag.
        /// </summary>
        public BattleAutoModeDeployer autoModeDeployer { get; private set; }

        public List<SquadActionBase> squadActionList;
        public bool isAddedAbnormalStateToSideA;
        public bool plaiedFighCamera;

        public bool isAutoModeFight;

        /// <summary>
        /// Runs once, when the singleton base first resolves Instance, so the loading flag starts
        /// out false.
        /// </summary>
        protected override void Initialize()
        {
            isLoadingCompleted = false;
        }

        /// <summary>
        /// initParam must be stored first, because the battle logic and the auto mode deployer are
        /// both built from it.
        /// </summary>
        public void Init(BattleInitParam initParam)
        {
            this.initParam = initParam;
            this.battle = Landetix.Model.Battle.Battle.Build(initParam);
            this.autoModeDeployer = new BattleAutoModeDeployer(this.battle.currentBattleType, this.initParam.IsReplay);
            // Both units lose their rear squad only for other-player battle types, and
            // overridingWetherType is applied to the init param only inside this branch.
            if (this.battle.IsAnotherPlayerBattleType)
            {
                // 他プレイヤー戦の場合、後方の陣地を削る
                FriendUnit.TrimRearSquad();
                EnemyUnit.TrimRearSquad();
                if (this.battle.overridingWetherType.HasValue)
                {
                    this.initParam.OverrideWeatherType(battle.overridingWetherType.Value);
                }
            }

            // Each Init clears the skip flag, so a new battle starts with skip turned off.
            this.IsBattleSkip = false;
        }

        public bool IsLoadingCompleted
        {
            get
            {
                return this.isLoadingCompleted;
            }
        }

        /// <summary>
        /// 最初のチュートリアル戦闘かどうか
        /// </summary>
        public bool IsFirstTutorialBattle
        {
            get
            {
                if (this.initParam == null)
                {
                    return false;
                }
                // Identified purely by the init key string; a null initParam, as before Init,
                // counts as not the tutorial.
                return this.initParam.InitialKey == "Tutorial.BattleInitParam";
            }
        }

        /// <summary>
        /// インスペクターに値がシリアライズされます
        /// </summary>
        [SerializeField]
        public BattleUnit FriendUnit;
        [SerializeField]
        public BattleUnit EnemyUnit;

        /// <summary>
        /// PreLoadPawns uses the two General templates both for Sword pawns, through
        /// GetBattlePawnTemplate, and as each chara's general.
        /// </summary>
        [SerializeField]
        public BattlePawn FriendPawnGeneral;
        [SerializeField]
        public BattlePawn FriendPawnLancer;
        [SerializeField]
        public BattlePawn FriendPawnRider;
        [SerializeField]
        public BattlePawn FriendPawnArcher;
        [SerializeField]
        public BattlePawn FriendPawnRifle;

        [SerializeField]
        public BattlePawn EnemyPawnGeneral;
        [SerializeField]
        public BattlePawn EnemyPawnLancer;
        [SerializeField]
        public BattlePawn EnemyPawnRider;
        [SerializeField]
        public BattlePawn EnemyPawnArcher;
        [SerializeField]
        public BattlePawn EnemyPawnRifle;

        /// <summary>
        /// ペーン情報
        /// </summary>
        [SerializeField]
        private List<BattlePawnResourceInfo> pawnResInfo = new List<BattlePawnResourceInfo>();

        /// <summary>
        /// ペーンリスソース情報
        /// </summary>
        /// <param name="isFriend"></param>
        /// <param name="attr"></param>
        /// <returns></returns>
        public BattlePawnResourceInfo GetResourceInfo(bool isFriend, PawnAttribute attr)
        {
            // List.Find returns the first entry whose side and attribute both match, or null when
            // none does.
            return this.pawnResInfo.Find(x => x.isFriend == isFriend && x.attribute == attr);
        }

        /// <summary>
        /// 自軍もしくは敵軍のペーンを戻す
        /// </summary>
        /// <param name="bFriend"></param>
        /// <param name="pawnType"></param>
        /// <returns></returns>
        public BattlePawn GetBattlePawnTemplate(bool bFriend, PawnAttribute pawnType)
        {
            BattlePawn pawn = null;

            // Sword maps to the General template. Attributes that are not listed fall to default
            // and return null.
            if (bFriend)
            {
                // 自軍
                switch (pawnType)
                {
                    case PawnAttribute.Archer:
                        pawn = this.FriendPawnArcher;
                        break;
                    case PawnAttribute.Rider:
                        pawn = this.FriendPawnRider;
                        break;
                    case PawnAttribute.Rifle:
                        pawn = this.FriendPawnRifle;
                        break;
                    case PawnAttribute.Lancer:
                        pawn = this.FriendPawnLancer;
                        break;
                    case PawnAttribute.Sword:
                        pawn = this.FriendPawnGeneral;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // 敵軍
                switch (pawnType)
                {
                    case PawnAttribute.Archer:
                        pawn = this.EnemyPawnArcher;
                        break;
                    case PawnAttribute.Rider:
                        pawn = this.EnemyPawnRider;
                        break;
                    case PawnAttribute.Rifle:
                        pawn = this.EnemyPawnRifle;
                        break;
                    case PawnAttribute.Lancer:
                        pawn = this.EnemyPawnLancer;
                        break;
                    case PawnAttribute.Sword:
                        pawn = this.EnemyPawnGeneral;
                        break;
                    default:
                        break;
                }
            }

            return pawn;
        }

        /// <summary>
        /// ゲーム中に使われているペーンの属性一覧を返す
        /// </summary>
        /// <returns></returns>
        public List<PawnAttribute> GetPawnsAttributes()
        {
            // Collects distinct attributes in first-seen order: charas with Archer, Lancer, Archer
            // give [Archer, Lancer]. A null battle logs an error and returns an empty list.
            List<PawnAttribute> a = new List<PawnAttribute>();

            if (this.battle == null)
            {
                Debug.LogError("battle is null");
                return a;
            }

            List<IBattleChara> pawns = battle.GetAllCharaIF();

            foreach (IBattleChara p in pawns)
            {
                if (!a.Contains(p.GetAttribute()))
                {
                    a.Add(p.GetAttribute());
                }
            }

            return a;
        }

        /// <summary>
        /// 1隊に設置されるペーンの最大数
        /// </summary>
        /// <returns></returns>
        public int GetPawnMaxCountPerSquad()
        {
            // Returns 0 with an error if either unit is unset. Otherwise it returns the largest
            // PawnCountMax over both sides, so squads of 3, 5 and 4 give 5, and no squads give 0.
            if (FriendUnit == null || EnemyUnit == null)
            {
                Debug.LogError("unit is null");
                return 0;
            }

            List<BattleSquad> allSquads = new List<BattleSquad>(FriendUnit.Squads);
            allSquads.AddRange(EnemyUnit.Squads);
            int count = 0;
            foreach (var squad in allSquads)
            {
                if (count < squad.PawnCountMax)
                {
                    count = squad.PawnCountMax;
                }
            }

            return count;
        }

        /// <summary>
        /// 全軍を取得
        /// </summary>
        public List<BattleSquad> AllSquad
        {
            get
            {
                // Builds a new list on each read, friend squads first and then enemy, so adding or
                // removing items in it does not change the units' own squad collections.
                List<BattleSquad> all = new List<BattleSquad>();

                if (FriendUnit == null || EnemyUnit == null)
                {
                    return all;
                }

                all.AddRange(FriendUnit.Squads);
                all.AddRange(EnemyUnit.Squads);

                return all;
            }
        }
    }
}
