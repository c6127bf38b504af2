/*
 * Scene-wide root for the battle view, reached through the singleton base, that hands out lazily
 * created helpers and static factories for battle objects. Child containers (the projectile root,
 * the skill players root, and the drop item and drop aura directors), the pawn cache and the
 * render queue manager are all built on first property access. Static helpers count projectiles,
 * build projectile, skill and special action objects from resources, and fall back to embedded
 * dummy cutscenes when a path fails to load. Game speed is the product of named time scale factors
 * written to Time.timeScale, and PreLoad warms caches ahead of use.
 */
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.Battle;
using Landetix.GameComponent.Common.Particle;
using Landetix.Model.Battle;

namespace Landetix.GameComponent.Battle
{
	/// <summary>
	///  戦闘MainSceneRoot
	/// </summary>
	public class BattleMainSceneRoot : BattleSceneSingletonBase<BattleMainSceneRoot>
	{
        /// <summary>
        /// 宝箱PreFab
        /// </summary>
        [SerializeField]
        private System.Collections.Generic.List<BattleDropItem> treasureBoxPrefab;
        /// <summary>
        /// Handed to the aura director only once, when DropAuraDirector first creates it; changing
        /// this field afterwards has no effect on an existing director.
        /// </summary>
        [SerializeField]
        private GameObject skillAuraDropPrefab;

        //******************************************
        //      ペーン作成キャッシュ
        //******************************************
        BattlePawnCacheManager pawnCache;
		public BattlePawnCacheManager PawnCache
		{
			get
			{
				if (pawnCache == null)
				{
                    // Built on first access from this GameObject and the name "PawnCaches"; later
                    // reads reuse the same manager.
                    pawnCache = new BattlePawnCacheManager(this.gameObject, "PawnCaches");
				}
				return pawnCache;
			}
		}

        //****************************************
        //  投射オブジェクト数の管理
        //***************************************

        /// <summary>
        /// 投射オブジェクトの管理をする場所
        /// </summary>
        private GameObject projectiles;
        /// <summary>
        /// 投射オブジェクトの管理をする場所を返す
        /// </summary>
        public GameObject Projectiles
        {
            get
            {
                if (projectiles == null)
                {
                    // An identity local transform places anything parented here in this root's
                    // local space. Unity's overloaded null check also treats a destroyed container
                    // as missing, so the next read rebuilds it.
                    var projectilesRoot = new GameObject("Projectiles");
                    projectilesRoot.transform.parent = this.gameObject.transform;
                    projectilesRoot.transform.localPosition = Vector3.zero;
                    projectilesRoot.transform.localRotation = Quaternion.identity;
                    projectilesRoot.transform.localScale = Vector3.one;
                    projectiles = projectilesRoot;
                }
                return projectiles;
            }
        }

        /// <summary>
        /// 投射オブジェクト
        /// </summary>
        private int projectileCount = 0;
        /// <summary>
        ///  投射オブジェクトの個数
        /// </summary>
        public static int ProjectileCount
        {
            get
            {
                // DoseExist only checks the base class's cached static, so the count reads 0 and
                // writes are dropped until something has resolved Instance.
                return DoseExist ? Instance.projectileCount : 0;
            }
            set
            {
                if (DoseExist)
                {
                    Instance.projectileCount = value;
                }
            }
        }
        /// <summary>
        /// 投射オブジェクトの合計を増やすメソッド
        /// </summary>
        public static void IncrementProjectileCount()
        {
            // Goes through the property getter and setter, so with no resolved root this does
            // nothing; a count of 3 becomes 4 only when the root exists.
            ProjectileCount++;
        }
        /// <summary>
        /// 投射オブジェクトの合計を減らすメソッド
        /// </summary>
        public static void DecrementProjectileCount()
        {
            // There is no lower bound: a decrement without a matching increment drives the count
            // below zero.
            ProjectileCount--;
        }

        //****************************************
        //  スキル再生オブジェクト
        //***************************************

        private GameObject skillSequencePlayers;

        /// <summary>
        /// Shared parent for the skill and special action objects made by the static factories
        /// below; it is built the same way as Projectiles.
        /// </summary>
        public GameObject SkillSequencePlayers
        {
            get
            {
                if (skillSequencePlayers == null)
                {
                    var playersRoot = new GameObject("SkillSequencePlayers");
                    playersRoot.transform.parent = this.gameObject.transform;
                    playersRoot.transform.localPosition = Vector3.zero;
                    playersRoot.transform.localRotation = Quaternion.identity;
                    playersRoot.transform.localScale = Vector3.one;
                    skillSequencePlayers = playersRoot;
                }
                return skillSequencePlayers;
            }
        }

        private BattleRenderQueueManager renderQueueManager;
        public BattleRenderQueueManager RenderQueueManager
        {
            get
            {
                if (renderQueueManager == null)
                {
                    renderQueueManager = new BattleRenderQueueManager();
                    // Initialize runs once, right after construction, so callers always receive an
                    // initialized manager.
                    renderQueueManager.Initialize();
                }
                return renderQueueManager;
            }
        }

        private BattleDropItemDirector dropItemDirector;
        public BattleDropItemDirector DropItemDirector
        {
            get
            {
                if (dropItemDirector == null)
                {
                    var directorObject = new GameObject();
                    directorObject.name = "DropItemDirector";
                    directorObject.transform.parent = this.transform;
                    // The director lives on its own child object and receives the serialized
                    // treasure box prefab list once, when it is first created.
                    dropItemDirector = directorObject.AddComponent<BattleDropItemDirector>();
                    dropItemDirector.SetItemPrefabs(treasureBoxPrefab);
                }
                return dropItemDirector;
            }
        }

        private BattleDropAuraDirector dropAuraDirector;
        public BattleDropAuraDirector DropAuraDirector
        {
            get
            {
                if (dropAuraDirector == null)
                {
                    var directorObject = new GameObject();
                    directorObject.name = "DropAuraDirector";
                    directorObject.transform.parent = this.transform;
                    dropAuraDirector = directorObject.AddComponent<BattleDropAuraDirector>();
                    // Same lazy pattern as DropItemDirector, passing the single aura prefab
                    // instead of a list.
                    dropAuraDirector.SetAuraPrefab(skillAuraDropPrefab);
                }
                return dropAuraDirector;
            }
        }

        public static float PawnAttackSpeed
        {
            get
            {
                // Falls back to the normal speed of 1.0 when no instance has been resolved.
                return DoseExist ? Instance.pawnAttackSpeed : 1.0f;
            }
        }

        private float pawnAttackSpeed = 1.0f;

        public void SetPawnAttackSpeed(float pawnAttackSpeed)
        {
            // Clamped to the range 0.5 to 5.0: 8 becomes 5.0 and 0.2 becomes 0.5.
            this.pawnAttackSpeed = Mathf.Clamp(pawnAttackSpeed, 0.50f, 5.0f);
        }

        Dictionary<string, float> timeScaleValues = new Dictionary<string, float>();
        /// <summary>
        /// Multiplies every registered factor together. With "slomo" at 0.5 and another ID at 2.0
        /// the time scale is 1.0; with none registered it returns to 1.0.
        /// </summary>
        void UpdateTimeScaleEffect()
        {
            float timeScaleTmp = 1.0f;
            foreach (float value in timeScaleValues.Values)
            {
                timeScaleTmp *= value;
            }

            Time.timeScale = timeScaleTmp;
        }

        public void SetGameSpeed(string speedEffectID, float speed)
        {
            // Reusing an ID overwrites its factor instead of stacking it, and the time scale is
            // recomputed at once.
            timeScaleValues[speedEffectID] = speed;
            UpdateTimeScaleEffect();
        }

        public float GetGameSpeed(string speedEffectID)
        {
            // Unregistered IDs report 1.0, the same as a factor that has no effect.
            return timeScaleValues.ContainsKey(speedEffectID) ? timeScaleValues[speedEffectID] : 1.0f;
        }

        public void ClearGameSpeed(string speedEffectID)
        {
            // The time scale is recomputed only when an ID was actually removed.
            if (timeScaleValues.ContainsKey(speedEffectID))
            {
                timeScaleValues.Remove(speedEffectID);
                UpdateTimeScaleEffect();
            }
        }

        public void Slomo(float speed, float time)
        {
            SetGameSpeed("slomo", speed);
            // Invoke runs on scaled time, so the delay is multiplied by speed. With speed 0.5 and
            // time 2 it waits 1.0 scaled second, which is 2 real seconds when slomo is the only
            // factor.
            Invoke("StopSlomo", time * speed);
        }

        private void StopSlomo()
        {
            ClearGameSpeed("slomo");
        }

        private void PreLoadPawns()
        {
            // Every chara gets the largest per-squad count of regular pawns. With 4 charas and a
            // maximum of 5, up to 20 regular pawns plus 4 generals are preloaded, because charas
            // that share a side and attribute each add their own set.
            int maxCount = BattleGameInfo.Instance.GetPawnMaxCountPerSquad();
            List<IBattleChara> charas = BattleGameInfo.Instance.battle.GetAllCharaIF();

            foreach (var chara in charas)
            {
                // ペーンをキャッシュに格納
                BattlePawn template = BattleGameInfo.Instance.GetBattlePawnTemplate((chara.GetSide() == Side.A) ? true : false, chara.GetAttribute());
                // Side A maps to the friend templates. An attribute with no template skips the
                // regular pawns, but the general below is still created.
                if (template != null)
                {
                    for (int i = 0; i < maxCount; i++)
                    {
                        BattlePawn pawn = GameObject.Instantiate(template) as BattlePawn;
                        if (pawn != null)
                        {
                            // Each pawn is initialized with false, registered under its template's
                            // name, and then stored in the cache, in that order.
                            pawn.Initialize(false);
                            PawnCache.RegistUsingList(pawn.gameObject, template.name);
                            PawnCache.StoreToCache(pawn.gameObject);
                        }
                    }
                }

                BattlePawn templateGeneral = (chara.GetSide() == Side.A) ? BattleGameInfo.Instance.FriendPawnGeneral : BattleGameInfo.Instance.EnemyPawnGeneral;
                if (templateGeneral != null)
                {
                    BattlePawn pawn = GameObject.Instantiate(templateGeneral) as BattlePawn;
                    if (pawn != null)
                    {
                        // IsGeneral is set before Initialize runs, so initialization already sees
                        // the flag.
                        pawn.IsGeneral = true;
                        pawn.Initialize(false);
                        PawnCache.RegistUsingList(pawn.gameObject, templateGeneral.name);
                        PawnCache.StoreToCache(pawn.gameObject);
                    }
                }
            }
        }

        /// <summary>
        /// 戦闘中で使われるリソースを事前にキャッシュする
        /// </summary>
        public void PreLoad()
        {
            // These reads exist for their side effect: the getters create the render queue manager
            // and pawn cache if they are missing, so both checks always pass.
            if (RenderQueueManager != null)
            {
                //ただキャッシュを作ってるだけ
            }
            if (PawnCache != null)
            {
                //ペーンキャッシュを作ってるだけ
            }

            //メモリが余っている場合のみ事前ロードを行う
            if(UtilFunc.isRAMSizeEnoughForCache() && BattleGameInfo.Instance.initParam.ResultKey!="NPCWarField.BattleResult")
            {
                // Pawns are preloaded only when the RAM check passes and the result key is not
                // "NPCWarField.BattleResult".
                PreLoadPawns();
            }
        }

        public void PreLoadDropAua()
        {
            // Reading DropAuraDirector first creates the director if needed, so this check always
            // passes.
            if (DropAuraDirector != null)
            {
                DropAuraDirector.PreLoadDropAura();
            }
        }

        /// <summary>
        /// 投射オブジェクトを生成する
        /// </summary>
        /// <param name="resourcePath"></param>
        /// <param name="pos"></param>
        /// <param name="rot"></param>
        /// <returns></returns>
        public static ParticleBattleProjectile CreateProjectile(string resourcePath, Vector3 pos, Quaternion rot)
        {
            // Returns null when the prefab is not found, when instantiation fails, or when no
            // ParticleBattleProjectile is found among the new object's children.
            var prefab = ParticlePrefabManager.LoadPrefab(resourcePath);
            if (prefab == null) { return null; }

            var go = GameObject.Instantiate(prefab, pos, rot) as GameObject;
            if (go == null)
            {
                Debug.LogError(string.Format("failed to GameObject.Instantiate({0}, {1}, {2})", resourcePath, pos, rot));
                return null;
            }
            var projectile = go.GetComponentInChildren<ParticleBattleProjectile>();
            if (projectile != null)
            {
                // Passes the static increment and decrement methods as the projectile's spawn and
                // destroy actions, which is how ProjectileCount changes for projectiles made here.
                projectile.spawnAndDestroyAction = new ParticleBattleProjectile.SpawnAndDestroyAction(BattleMainSceneRoot.IncrementProjectileCount, BattleMainSceneRoot.DecrementProjectileCount);
            }
            else
            {
                Debug.LogError(string.Format("ParticleBattleProjectile of [{0}] is null", resourcePath));
            }

            return projectile;
        }

        /// <summary>
        /// BattleSkillオブジェクトを生成する
        /// </summary>
        /// <param name="skillPrefabPath"></param>
        /// <returns></returns>
        public static BattleSkill CreateBattleSkillObject(string skillPrefabPath)
        {
            GameObject parent = null;
            // With no resolved root, parent stays null and the skill objects are left at the top
            // of the scene hierarchy.
            if (BattleMainSceneRoot.DoseExist)
            {
                parent = BattleMainSceneRoot.Instance.SkillSequencePlayers;
            }

            return _CreateBattleSkillObjectBody(skillPrefabPath, parent);
        }

        private static BattleSkill _CreateBattleSkillObjectBody(string skillPrefabPath, GameObject parent)
        {
            // On a bad path the embedded dummy skill cutscene is tried once. Null is returned,
            // after logging, only if that also fails.
            BattleSkillCutscene prefab = CreateSkillCutscene(skillPrefabPath, parent);
            if (prefab == null)
            {
                Debug.LogError(string.Format("failed to create BattleSkillCutScene [{0}]", skillPrefabPath));
                // Exception除去
                string dummyPrefabPath = BattleActiveSkillParam.GetSkillPrefabFullPath("Embedded/EmbeddedSkill");
                Debug.LogWarning(string.Format("skill cut scene data is replaced to [{0}]", dummyPrefabPath));
                prefab = CreateSkillCutscene(dummyPrefabPath, parent);
            }
            if (prefab == null)
            {
                Debug.LogError(string.Format("battle skill cutscene data is null"));
                return null;
            }

            // The BattleSkill is a separate new object that holds the cutscene as its template;
            // CreateSkillCutscene has already parented the cutscene instance.
            GameObject go = new GameObject("BattleSkill");
            BattleSkill skill = go.AddComponent<BattleSkill>();
            if (skill == null)
            {
                Debug.LogError("failed to AddComponet BattleSkill");
                return null;
            }

            // Parent is null when no scene root exists; the object then stays at the scene root.
            if (parent != null)
            {
                go.transform.parent = parent.transform;
            }
            skill.cutsceneTemplate = prefab;
            return skill;
        }

        public static BattleSkillCutscene CreateSkillCutscene(string skillPrefabPath, GameObject parent)
        {
            // Instantiated at the origin with no rotation and then reparented. Assigning
            // transform.parent keeps the world position, so the cutscene stays at the world
            // origin.
            BattleSkillCutscene cutscene = CreateGameObject<BattleSkillCutscene>(skillPrefabPath, Vector3.zero, Quaternion.identity);
            if (cutscene != null && parent != null)
            {
                cutscene.transform.parent = parent.transform;
            }
            return cutscene;
        }

        public static void DestorySkillCutscene(BattleSkillCutscene cutscene)
        {
            if (cutscene != null)
            {
                // Destroys the cutscene's whole GameObject, not just the component; a null
                // argument is ignored.
                Destroy(cutscene.gameObject);
            }
        }

        public static BattleSpecialActionStarter CreateBattleSpecialActionObject(string specialActionPrefabPath)
        {
            GameObject parent = null;
            if (BattleMainSceneRoot.DoseExist)
            {
                parent = BattleMainSceneRoot.Instance.SkillSequencePlayers;
            }

            return _CreateBattleSpecialActionObjectBody(specialActionPrefabPath, parent);
        }

        private static BattleSpecialActionStarter _CreateBattleSpecialActionObjectBody(string specialActionPrefabPath, GameObject parent)
        {
            // Unlike the skill path, a failed fallback here throws instead of returning null.
            BattleSpecialActionCutscene cutsceneTemplate = CreateGameObject<BattleSpecialActionCutscene>(specialActionPrefabPath, Vector3.zero, Quaternion.identity);

            if (cutsceneTemplate == null)
            {
                Debug.LogError(string.Format("failed to create BattleSpecialActionCutScene [{0}]", specialActionPrefabPath));
                // Exception除去
                string dummyPath = Landetix.Model.Battle.BattleAction.GetSpecialActionPrefabFullPath("EmbeddedDummySpecialAction");
                Debug.LogWarning(string.Format("skill cut scene data is replaced to [{0}]", dummyPath));
                cutsceneTemplate = CreateGameObject<BattleSpecialActionCutscene>(dummyPath, Vector3.zero, Quaternion.identity);
            }
            if (cutsceneTemplate == null)
            {
                throw new System.Exception("battle skill cutscene data is null");
            }
            if (parent != null)
            {
                cutsceneTemplate.transform.parent = parent.transform;
            }

            GameObject go = new GameObject("BattleSpecialActionStarter");
            BattleSpecialActionStarter starter = go.AddComponent<BattleSpecialActionStarter>();
            if (starter == null)
            {
                Debug.LogError("failed to AddComponet BattleSkill");
                return null;
            }
            // Both the template and the starter are parented under the skill players object
            // when parent is not null.
            if (parent != null)
            {
                starter.transform.parent = parent.transform;
            }
            // The starter receives the already-instantiated cutscene as its template, not the
            // prefab.
            starter.CutsceneTemplate = cutsceneTemplate;

            return starter;
        }

        private static ComponentType CreateGameObject<ComponentType>(string resourcePath, Vector3 pos, Quaternion rot) where ComponentType : Component
        {
            // Resources.Load gives null for a missing path; that case is logged and returns null
            // without instantiating anything.
            GameObject prefab = (GameObject)Resources.Load(resourcePath);
            if (prefab == null)
            {
                Debug.LogWarning("the prefab named " + resourcePath + " couldn't be found.");
                return (ComponentType)null;
            }
            // The prefab is checked, inactive children included, before instantiating, so a prefab
            // that lacks the component is never instantiated.
            var instanceList = prefab.GetComponentsInChildren<ComponentType>(true);
            if (instanceList.Length == 0)
            {
                Debug.LogWarning("the prefab named " + resourcePath + " don't have the instance of the component class " + typeof(ComponentType).Name);
                return (ComponentType)null;
            }
            GameObject go = (GameObject)GameObject.Instantiate(prefab, pos, rot);
            // Returns the first matching component in the new instance, searching inactive
            // children too, so it may sit on a child rather than on the root.
            return go.GetComponentInChildren<ComponentType>(true);
        }
	}
}
