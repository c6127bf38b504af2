/*
 * Controls one battle unit on a GameObject: it routes commands such as appear, relocate, attack,
 * invoke a skill, stay behind or die into states of the attached BattleStateMachine, usually by
 * filling fields on the target state and calling GotoThis. It owns at most one BattlePawnAction
 * component at a time, turns animation-event JSON into emitted effects, and drives visibility,
 * opacity, the blob shadow, slow motion and root-motion or ignored-bone settings. Most component
 * lookups are lazy and cached in fields. Initialize, called from Start when autoInit is set, must
 * run before StateMachine is used, because the status checks and notifications dereference it
 * without a null check.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;
using Landetix.Model.Battle;
using Landetix.GameComponent.Battle;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.Battle
{
    public class BattlePawn : GameBehaviour
    {
        /// <summary>
        /// Stays null until Initialize finds a BattleStateMachine on the same GameObject, so the
        /// query and notify methods below fail if Initialize has not run or found none.
        /// </summary>
        BattleStateMachine stateMachine;

        public BattleStateMachine StateMachine { get { return stateMachine; } }

        [SerializeField]
        PawnAttribute pawnAttribute;

        /// <summary>
        /// The action component added by DoAction and destroyed by StopAction, so at most one
        /// action lives on the pawn through these methods.
        /// </summary>
        BattlePawnAction currentAction;

        public BattlePawnAction CurrentAction { get { return currentAction; } }

        /// <summary>
        /// Used for the pawn's attack speed, friend-or-enemy resources, the squad targeted by its
        /// attack and the effect level chosen for attack effects.
        /// </summary>
        public BattleSquad OwnerSquad;

        public List<BattlePawn> Targets = new List<BattlePawn>();

        /// <summary>
        /// Starts at -1 and is not kept in step with Targets; the TargetsAiming getter repairs it
        /// lazily.
        /// </summary>
        int targetAmingIndex = -1;

        /// <summary>
        /// Returns the aimed target, or null when Targets is empty; an out-of-range index snaps
        /// back to the first entry. With two targets and the setter given a pawn not in the list,
        /// FindIndex stores -1, and the next get resets it to 0 and returns Targets[0].
        /// </summary>
        public BattlePawn TargetsAiming
        {
            get
            {
                if (Targets.Count == 0)
                {
                    return null;
                }
                if ((0 > targetAmingIndex) || (targetAmingIndex >= Targets.Count))
                {
                    targetAmingIndex = 0;
                }

                return Targets[targetAmingIndex];
            }

            set
            {
                targetAmingIndex = Targets.FindIndex(x => x == value);
            }
        }

        /// <summary>
        /// Filled by NotifyTargetted and emptied by NotifyFinishTargetted; List.Add allows the same
        /// pawn twice, and each Remove takes out one occurrence.
        /// </summary>
        public List<BattlePawn> Hates = new List<BattlePawn>();

        /// <summary>
        /// 接敵して戦闘終了後に戻るべき位置.
        /// </summary>
        public Vector3 BasePosition = new Vector3(0f, 0f, 0f);

        /// <summary>
        /// 接敵して戦闘終了後に向くべき位置.
        /// </summary>
        public Vector3 BaseLookAtPosition = new Vector3(0f, 0f, 1f);

        /// <summary>
        /// With the defaults (0,0,0) and (0,0,1) this gives (0,0,1); if both positions are equal,
        /// Unity's normalized returns the zero vector.
        /// </summary>
        public Vector3 BaseLookAtDir { get { return (BaseLookAtPosition - BasePosition).normalized; } }

        //! 敵の攻撃で自分が死ぬ時に用いる。true なら DoDead されるはずの事が分かっているよ、という印。
        public bool WillBeDead;

        //! 死亡で市対象になった時に使う。true なら Die の通知がされた事を知っているよ、という印。
        public bool TargetNotified;

        /// <summary>
        /// When set, InitializeSkinnedMesh loads resources for PawnAttribute.Sword instead of this
        /// pawn's own attribute, and the flag is passed on to the skill aura.
        /// </summary>
        public bool IsGeneral;

        private float timeScale = 1f;
        /// <summary>
        /// Set by Slomo and reset to 1 by StopSlomo; it scales DeltaTime and the speed of clips
        /// started by PlayAnimation.
        /// </summary>
        public float TimeScale { get { return timeScale; } }

        /// <summary>
        /// Falls back to 1 when the pawn has no owner squad.
        /// </summary>
        public float AttackSpeed 
        {
            get 
            {
                if (OwnerSquad != null)
                {
                    return OwnerSquad.AttackSpeed;
                }
                return 1.0f;
            }
        }

        /// <summary>
        /// States and actions can use this instead of Time.deltaTime so that slow motion reaches
        /// them; at a timeScale of 0.5 a 0.02 s frame reads as 0.01.
        /// </summary>
        public float DeltaTime { get { return Time.deltaTime * timeScale; } }

        //! 基地.
        public GameObject BasePointObject;

        [SerializeField]
        BattleEffectPawnAura skillAuraPrefab;

        BattleEffectPawnAura skillAuraEffect;

        [SerializeField]
        BattleEffectPawnAura specialActionBlinkPrefab;

        BattleEffectPawnAura specialActionBlink;

        [SerializeField]
        public BattleSkillCutscene.OffenseEffectParam OverrideEffectParam;

        /// <summary>
        /// Reference count behind Visibility: the pawn is visible while the count is 0 or above.
        /// Each hide must be matched by a show to make it visible again.
        /// </summary>
        int visibleCount;

        /// <summary>
        /// 外部から呼ばないこと.
        /// </summary>
        public void ResetVisible()
        {
            // -1 followed by Visibility = true moves the count to 0, which flips the state from
            // hidden to visible and enables the renderers, whatever the count was before.
            visibleCount = -1;
            Visibility = true;
        }

        /// <summary>
        /// Each set changes the count by one, and renderers are touched only when the sign boundary
        /// is crossed. From 0, two hides reach -2; one show gives -1 and stays hidden, and the
        /// second show reaches 0 and turns the renderers on again.
        /// </summary>
        public bool Visibility
        {
            get
            {
                return visibleCount >= 0;
            }
            set
            {
                var original = Visibility;

                visibleCount += (value ? 1 : -1);

                var target = Visibility;
                if (original != target)
                {
                    foreach (var meshObj in meshObjs)
                    {
                        // Without includeInactive this skips renderers under inactive children,
                        // unlike the MeshRenderer cache, which includes them.
                        var rendererComps = meshObj.GetComponentsInChildren<Renderer>();

                        foreach (var renderer in rendererComps)
                        {
                            renderer.enabled = target;
                        }
                    }

                    if (BlobShadowObj != null)
                    {
                        var renderer = BlobShadowObj.GetComponentInChildren<Renderer>();
                        if (renderer != null)
                        {
                            renderer.enabled = target;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Built once on first use, so renderers added under meshObjs afterwards are not covered by
        /// MeshOpacity.
        /// </summary>
        List<Renderer> meshRendererCache;

        List<Renderer> MeshRenderer
        {
            get
            {
                if (meshRendererCache == null)
                {
                    meshRendererCache = new List<Renderer>();
                    
                    foreach (var meshObj in meshObjs)
                    {
                        var renderers = meshObj.GetComponentsInChildren<Renderer>(true);

                        foreach (var renderer in renderers)
                        {
                            meshRendererCache.Add(renderer);
                        }
                    }
                }

                return meshRendererCache;
            }
        }

        /// <summary>
        /// AddBattleポスト演出などのみで利用を想定しています。
        /// </summary>
        public float MeshOpacity
        {
            get
            {
                return meshOpacity;
            }
            set
            {
                meshOpacity = Mathf.Clamp(value, 0f, 1f);

                foreach (var renderer in MeshRenderer)
                {
                    // In Unity, reading renderer.material gives the renderer its own material
                    // instance, so this change does not reach other pawns sharing the asset.
                    var material = renderer.material;
                    if ((material != null) && material.HasProperty("_Alpha"))
                    {
                        material.SetFloat("_Alpha", meshOpacity);
                    }
                }

                if (CharaRendrerer != null)
                {
                    // Below 0.99 the character uses queue 2610 (3000 - 400 + 10), which sorts
                    // after the shadow's queue 2600 set in InitializeShadow; at full opacity it
                    // returns to 2000, Unity's opaque geometry queue.
                    CharaRendrerer.material.renderQueue = meshOpacity < 0.99f ?
                        (3000 - 400 + 10) : 2000;
                }

                ShadowAlpha = meshOpacity;
            }
        }

        private float meshOpacity = 1.0f;

        [SerializeField]
        private int debugMaxActionHistoryNum = 10;

        [SerializeField]
        private bool debugActionChangeLog = false;

        /// <summary>
        /// One entry in the debug action log, written only by LogActionHistory.
        /// </summary>
        [Serializable]
        struct ActionHistory
        {
            public string actionName;
            public bool bBegin;
            public int frameCount;
            public float realTime;
        }

        /// <summary>
        /// Advanced modulo debugMaxActionHistoryNum on each logged change; it is not read here,
        /// since the list itself keeps the newest entry at index 0.
        /// </summary>
        int currentHistory;

        int totalActionChangeCount;

        List<ActionHistory> histories;

        Landetix.GameComponent.Common.RootMotionForLegacyAnimation rootMotion;

        /// <summary>
        /// Looked up on each access until found, so a pawn without the component logs the warning
        /// every time this is read.
        /// </summary>
        public Landetix.GameComponent.Common.RootMotionForLegacyAnimation RootMotion { 
            get 
            {
                if (rootMotion == null)
                {
                    rootMotion = GetComponent<Landetix.GameComponent.Common.RootMotionForLegacyAnimation>();
                    if (rootMotion == null)
                    {
                        Debug.LogWarning("no root motion controller found.");
                    }
                }
                return rootMotion;
            }
        }
        
        BattlePawnRootMotionSetting rootMotionCustomSetting;
        
        public BattlePawnRootMotionSetting RootMotionCustomSetting 
        { 
            get 
            {
                if (rootMotionCustomSetting == null)
                {
                    rootMotionCustomSetting = GetComponent<BattlePawnRootMotionSetting>();
                }
                return rootMotionCustomSetting;
            } 
        }

        Landetix.GameComponent.Common.MotionIgnoreForLegacyAnimaiton motionIgnore;

        /// <summary>
        /// On first access this adds a new component to the GameObject instead of looking for one
        /// already attached; the same instance is reused afterwards.
        /// </summary>
        public Landetix.GameComponent.Common.MotionIgnoreForLegacyAnimaiton MotionIgnore { 
            get 
            {
                if (motionIgnore == null)
                {
                    motionIgnore = gameObject.AddComponent<Landetix.GameComponent.Common.MotionIgnoreForLegacyAnimaiton>();
                }
                return motionIgnore;
            } 
        }
        
        [SerializeField]
        List<GameObject> meshObjs;
        public List<GameObject> MeshObjs { get { return meshObjs; } }
        
        [SerializeField]
        GameObject blobShadowObj;
        public GameObject BlobShadowObj { get { return blobShadowObj; } }
        
        Mesh shadowMeshCache;
        
        /// <summary>
        /// Uses MeshFilter.mesh, which gives this shadow its own mesh instance, so the vertex
        /// colours written by ShadowAlpha affect only this pawn. Failures are logged on each
        /// access, because nothing is cached.
        /// </summary>
        Mesh ShadowMesh
        {
            get
            {
                if (shadowMeshCache == null)
                {
                    if (BlobShadowObj == null)
                    {
                        Debug.LogError(string.Format("failed to find shadow mesh object in BattlePawn [{0}]", this));
                    }
                    else
                    {
                        var meshFilter = BlobShadowObj.GetComponent<MeshFilter>();
                        if (meshFilter == null)
                        {
                            Debug.LogError(string.Format("failed to find MeshFilter in BattlePawn [{0}]", this));
                        }
                        else
                        {
                            shadowMeshCache = meshFilter.mesh;
                        }
                    }
                }
                
                return shadowMeshCache;
            }
        }
        
        /// <summary>
        /// Starts with alpha 0 so that the first ShadowAlpha assignment of 1 in InitializeShadow
        /// differs from it and really writes the colours.
        /// </summary>
        Color shadowVertexColor = new Color(1, 1, 1, 0);
        Color[] shadowVertexColors;
        
        /// <summary>
        /// Only the alpha of the vertex colour is driven. The colour array is sized from the mesh's
        /// vertex count on the first write and reused after that.
        /// </summary>
        float ShadowAlpha
        {
            get
            {
                return shadowVertexColor.a;
            }
            
            set
            {
                // An unchanged value returns at once and skips rewriting every vertex colour.
                if (shadowVertexColor.a != value)
                {
                    shadowVertexColor.a = value;
                    
                    if (ShadowMesh != null)
                    {
                        if (shadowVertexColors == null)
                        {
                            shadowVertexColors = new Color[ShadowMesh.vertexCount];
                        }
                        
                        for (int i = 0 ; i < shadowVertexColors.Length ; i++)
                        {
                            shadowVertexColors[i] = shadowVertexColor;
                        }
                        
                        ShadowMesh.colors = shadowVertexColors;
                    }
                }
            }
        }

        void Start()
        {

            // Clear autoInit when the spawner has to set fields such as OwnerSquad or IsGeneral
            // first and call Initialize itself, for example with bSetDefautlState false.
            if (autoInit)
            {
                Initialize();
            }
        }

        [SerializeField]
        private bool autoInit = true;

        List<Transform> boneList = new List<Transform>();

        /// <summary>
        /// Runs only while stateMachine is null, so once a state machine has been found, later
        /// calls do nothing. The mesh swap needs OwnerSquad and IsGeneral set beforehand. Order
        /// matters: the skin mesh and material are replaced before the aura effects read
        /// CharaRendrerer and before MeshOpacity writes alpha to the new material.
        /// </summary>
        public void Initialize(bool bSetDefautlState = true)
        {
            if (stateMachine == null)
            {
                stateMachine = gameObject.GetComponent<BattleStateMachine>();
                if (stateMachine != null)
                {
                    stateMachine.Initialize();
                    if (bSetDefautlState)
                    {
                        stateMachine.GotoDefault();
                    }
                }
                else
                {
                    Debug.LogWarning(name + " has no BattleStateMachine in BattlePawn");
                }

                InitializeSkinnedMesh();
                InitializeShadow();
                InitializeSkillAura();
                InitializeSpecialActionBlink();

                // Assumes a Collider on the pawn and disables it; BoundingBox still reads its
                // bounds when no character renderer is found.
                GetComponent<Collider>().enabled = false;
                // Also sets the shadow alpha to 1 and the character render queue to 2000.
                MeshOpacity = 1;

                // Clears any one-shot effect override so that the first attack effect uses the
                // normal path.
                OverrideEffectParam = null;
            }
        }

        private void InitializeSkinnedMesh()
        {
            // Non-general pawns use their own serialized attribute.
            PawnAttribute attribute = PawnAttribute.Sword;

            if ( !IsGeneral )
            {
                attribute = GetPawnAttribute();
            }

            // A pawn without a squad is treated as a friend for resource lookup.
            bool isFriend = true;
            if (OwnerSquad != null)
            {
                isFriend = OwnerSquad.IsFriend;
            }
            else
            {
                Debug.LogWarning("OwnerSquad is null");
            }
            BattlePawnResourceInfo resourceInfo = BattleSceneSingletonBase<BattleGameInfo>.Instance.GetResourceInfo(isFriend, attribute);
            if (resourceInfo == null)
            {
                return;
            }

            SkinnedMeshRenderer skinnedMeshRenderer = this.gameObject.GetComponentInChildren<SkinnedMeshRenderer>();

            if (skinnedMeshRenderer == null)
            {
                return;
            }

            // The lighting setting selects the mesh and material variant, and on the unlit path
            // the light director's colour is copied into "_MainColor".
            var isUnlit = BattleGraphicsConfig.Instance.Config.DisableLighting;

            skinnedMeshRenderer.sharedMesh = resourceInfo.LoadMesh(isUnlit);
            skinnedMeshRenderer.material = resourceInfo.LoadMaterial(isUnlit);

            if (isUnlit && (skinnedMeshRenderer.material != null)
                && (BattleSceneSingletonBase<BattleLightDirector>.Instance != null))
            {
                skinnedMeshRenderer.material.SetColor(
                    "_MainColor",
                    BattleSceneSingletonBase<BattleLightDirector>.Instance.GetLightColorDoubleLDR());
            }
        }

        /// <summary>
        /// Raises the shadow 0.01 once at setup to help it win depth tests against the ground, and
        /// moves the Constraint's stored initial world position by the same offset so the two stay
        /// in agreement.
        /// </summary>
        private void InitializeShadow()
        {
            ShadowAlpha = 1;

            if (BattleSceneSingletonBase<BattleMainSceneRoot>.Instance != null
                && BlobShadowObj != null)
            {
                if (BlobShadowObj.GetComponent<Renderer>() != null)
                {
                    // Swaps the material for the render-queue manager's shared copy at queue 2600.
                    BlobShadowObj.GetComponent<Renderer>().sharedMaterial = BattleSceneSingletonBase<BattleMainSceneRoot>.Instance.RenderQueueManager.GetSharedMaterialRenderQueue(BlobShadowObj.GetComponent<Renderer>().sharedMaterial, 2600 );
                }

                //! セットアップ時点で、少し浮かせる（Depth調整）。
                //! VS レンダリング優先度
                var pos = BlobShadowObj.transform.position;
                pos.y += 0.01f;
                BlobShadowObj.transform.position = pos;
                
                var bsRootContraint = BlobShadowObj.GetComponent<Constraint>();
                if (bsRootContraint != null)
                {
                    var initialPos = bsRootContraint.InitialWorldPosition;
                    initialPos.y += 0.01f;
                    bsRootContraint.InitialWorldPosition = initialPos;
                }

                // With shadows disabled the object is deactivated after setup, so the later alpha
                // writes have no visible effect.
                if (BattleGraphicsConfig.Instance.Config.DisablePawnShadow)
                {
                    BlobShadowObj.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Spawns the aura at the world origin, parents it under the pawn and hands it the
        /// character renderer. Nothing happens when no prefab is assigned.
        /// </summary>
        private void InitializeSkillAura()
        {
            if (skillAuraPrefab != null)
            {
                skillAuraEffect = UnityEngine.Object.Instantiate(skillAuraPrefab, Vector3.zero, Quaternion.identity) as BattleEffectPawnAura;
                if (skillAuraEffect == null)
                {
                    Debug.LogWarning("failed to instantiate skill aura effect");
                }
            }

            if (skillAuraEffect != null)
            {
                skillAuraEffect.transform.parent = this.gameObject.transform;
                skillAuraEffect.Initialize(this.gameObject, CharaRendrerer, IsGeneral);
            }
        }

        /// <summary>
        /// Works like InitializeSkillAura but always passes false where the aura receives
        /// IsGeneral.
        /// </summary>
        private void InitializeSpecialActionBlink()
        {
            if (specialActionBlinkPrefab != null)
            {
                specialActionBlink = UnityEngine.Object.Instantiate(specialActionBlinkPrefab);
                if (specialActionBlink == null)
                {
                    Debug.LogWarning("failed to instantiate the SpecialActionBlink object");
                }
            }

            if (specialActionBlink != null)
            {
                specialActionBlink.transform.parent = this.gameObject.transform;
                specialActionBlink.Initialize(this.gameObject, CharaRendrerer, false);
            }
        }

        /// <summary>
        /// Returns null if the added component cannot be cast to ActionClass.
        /// </summary>
        public ActionClass DoAction<ActionClass>()
            where ActionClass : Landetix.GameComponent.Battle.BattlePawnAction
        {
            return DoAction(typeof(ActionClass)) as ActionClass;
        }

        /// <summary>
        /// Type.GetType returns null for a name it cannot resolve, and the Type overload then logs
        /// a warning and returns null.
        /// </summary>
        public Component DoAction(string actionClassName)
        {
            //! あくまでスクリプトデバック用です。
            return DoAction(Type.GetType(actionClassName));
        }

        /// <summary>
        /// Rejects null types and anything not derived from BattlePawnAction, including
        /// BattlePawnAction itself, because IsSubclassOf is false for the same type. Otherwise it
        /// ends the running action before adding the new one.
        /// </summary>
        public Component DoAction(Type actionType)
        {
            if (actionType == null || !actionType.IsSubclassOf(typeof(BattlePawnAction)))
            {
                Debug.LogWarning("invalid action type: " + ((actionType != null) ? actionType.Name : "null"));
                return null;
            }
            StopAction();
            currentAction = gameObject.AddComponent(actionType) as BattlePawnAction;
            
            if (Debug.isDebugBuild)
            {
                LogActionHistory(currentAction.GetType().Name, true);
            }
            
            return currentAction;
        }

        /// <summary>
        /// Calls the action's own StopAction before Destroy. In Unity, Destroy takes effect at the
        /// end of the frame, but the field is cleared at once, so CurrentAction reads null right
        /// away.
        /// </summary>
        public void StopAction()
        {
            if (currentAction != null)
            {
                if (Debug.isDebugBuild)
                {
                    LogActionHistory(currentAction.GetType().Name, false);
                }
                
                currentAction.StopAction();

                Destroy(currentAction);
                currentAction = null;
            }
        }

        /// <summary>
        /// Returns false in the active (waiting), dead, stay-behind and undeploy states and true in
        /// every other state, such as attacking or invoking a skill.
        /// </summary>
        public bool IsDoingSomething()
        {
            if (StateMachine.CurrentState.IsA<BattlePawnStateActive>()
                || StateMachine.CurrentState.IsA<BattlePawnStateDead>()
                || StateMachine.CurrentState.IsA<BattlePawnStateStayBehind>()
                || StateMachine.CurrentState.IsA<BattlePawnStateUndeploy>())
            {
                return false;
            }
            return true;
        }

        public bool IsAttacking()
        {
            return StateMachine.CurrentState.IsA<BattlePawnStateAttack>();
        }

        /// <summary>
        /// Also reports dead while a pawn already marked WillBeDead is still in its damaged state.
        /// </summary>
        public bool IsDead()
        {
            return StateMachine.CurrentState.IsA<BattlePawnStateDead>() 
                || (WillBeDead && StateMachine.CurrentState.IsA<BattlePawnStateDamaged>());
        }

        public bool IsDeadOrWillBeDead()
        {
            return IsDead() || WillBeDead;
        }

        public bool IsBehind()
        {
            return StateMachine.CurrentState.IsA<BattlePawnStateStayBehind>();
        }

        /// <summary>
        /// The options are stored on the active state before entering it; nothing happens if the
        /// state machine has no BattlePawnStateActive.
        /// </summary>
        public void Wait(bool bRotateToBase = false, float crossfadeTime = 0.2f)
        {
            BattlePawnStateActive stateActive = StateMachine.GetState<BattlePawnStateActive>();
            if (stateActive != null)
            {
                stateActive.bRotateToBase = bRotateToBase;
                stateActive.crossfadeTime = crossfadeTime;
                stateActive.GotoThis();
            }
        }

        /// <summary>
        /// Sets the base position and facing first, then enters deploy as an appearance starting
        /// from initialPos. For example, location (5,0,0) and lookAtDir (0,0,1) give
        /// BaseLookAtPosition (5,0,1).
        /// </summary>
        public void Appear(Vector3 location, Vector3 lookAtDir, Vector3 initialPos)
        {
            BasePosition = location;
            BaseLookAtPosition = location + lookAtDir;
            
            BattlePawnStateDeploy stateDeploy = StateMachine.GetState<BattlePawnStateDeploy>();
            if (stateDeploy != null)
            {
                stateDeploy.InitialLocation = initialPos;
                stateDeploy.IsAppearance = true;
                stateDeploy.GotoThis();
            }
        }

        /// <summary>
        /// Like Appear, but the deploy starts from the current position and is not flagged as an
        /// appearance.
        /// </summary>
        public void Relocation(Vector3 location, Vector3 lookAtDir)
        {
            BasePosition = location;
            BaseLookAtPosition = location + lookAtDir;

            BattlePawnStateDeploy stateDeploy = StateMachine.GetState<BattlePawnStateDeploy>();
            if (stateDeploy != null)
            {
                stateDeploy.InitialLocation = transform.position;
                stateDeploy.IsAppearance = false;
                stateDeploy.GotoThis();
            }
        }

        /// <summary>
        /// The callback and destroy flag are only stored on the undeploy state; it alone decides
        /// when to use them.
        /// </summary>
        public void Disappear(Vector3 movePoint, bool bDestroy = true, Action<BattlePawn, bool> onDisappeared = null)
        {
            BattlePawnStateUndeploy stateUndeploy = StateMachine.GetState<BattlePawnStateUndeploy>();
            if (stateUndeploy != null)
            {
                stateUndeploy.movePoint = movePoint;
                stateUndeploy.bDestroy = bDestroy;
                stateUndeploy.onDisappeared = onDisappeared;
                stateUndeploy.GotoThis();
            }
        }
        
        /// <summary>
        /// Needs at least one entry in Targets; with none, it logs a warning and the state is not
        /// entered.
        /// </summary>
        public void AttackPawn<AttackState>(List<BattleDamageInfo> damageInfos)
            where AttackState : BattlePawnStateAttack
        {
            if (Targets.Count == 0)
            {
                Debug.LogWarning("Target count is zero. you need at least one target to attack.");
                return;
            }

            AttackState stateAttack = StateMachine.GetState<AttackState>();
            if (stateAttack != null)
            {
                stateAttack.DamageInfos = damageInfos;
                stateAttack.GotoThis();
            }
        }

        public void Kill()
        {
            StateMachine.Goto<BattlePawnStateDead>();
        }

        public void InvokeSkill(BattleSkill skill)
        {
            BattlePawnStateInvokeSkill stateInvokeSkill = StateMachine.GetState<BattlePawnStateInvokeSkill>();
            if (stateInvokeSkill != null)
            {
                stateInvokeSkill.SkillActionInstance = skill;
                stateInvokeSkill.GotoThis(); 
            }
        }

        public void StayBehind()
        {
            StateMachine.Goto<BattlePawnStateStayBehind>();
        }

        /// <summary>
        /// Hiding goes through HideAllAura, so HideAuraEffect and HideSpecialActionBlink each hide
        /// both effects.
        /// </summary>
        public void ShowAuraEffect()
        {
            if (skillAuraEffect != null)
            {
                skillAuraEffect.Show();
            }
        }

        public void HideAuraEffect()
        {
        	HideAllAura();
        }
        
        public void ShowSpecialActionBlink()
        {
            // 前提としてAuraEffectが表示されていないことが必要
            // ここでは重ねがけをする為の目印の表示
            if (specialActionBlink != null)
            {
                specialActionBlink.Show();
            }
        }

        public void HideSpecialActionBlink()
        {
        	HideAllAura();
        }
        
        private void HideAllAura(){
        	if (specialActionBlink != null)
            {
                specialActionBlink.Hide();
            }
            
            if (skillAuraEffect != null)
            {
                skillAuraEffect.Hide();
            }
        }

        /// <summary>
        /// Records p in Hates, optionally raises the scene-wide event, then sends event 1 carrying
        /// p to the current state only if that state handles it.
        /// </summary>
        public void NotifyTargetted(BattlePawn p, bool enableCallEvent)
        {
            this.Hates.Add(p);

            if (enableCallEvent)
            {
                BattleSceneSingletonBase<BattleEventHandler>.Instance.EventPawnTargetted(this, p);
            }

            int eventId = 1;
            if (stateMachine.CurrentState.DoHandleEvent(eventId))
            {
                BattlePawnStateEvParam param = new BattlePawnStateEvParam();
                param.ID = eventId;
                param.Pawn = p;

                stateMachine.CurrentState.SendEvent(param);
            }
        }

        /// <summary>
        /// Mirror of NotifyTargetted using event 2.
        /// </summary>
        public void NotifyFinishTargetted(BattlePawn p, bool enableCallEvent)
        {
            this.Hates.Remove(p);

            if (enableCallEvent)
            {
                BattleSceneSingletonBase<BattleEventHandler>.Instance.EventPawnUntargetted(this, p);
            }

            int eventId = 2;
            if (stateMachine.CurrentState.DoHandleEvent(eventId))
            {
                BattlePawnStateEvParam param = new BattlePawnStateEvParam();
                param.ID = eventId;
                param.Pawn = p;
                
                stateMachine.CurrentState.SendEvent(param);
            }
        }

        /// <summary>
        /// If info is not a BattleDamageInfo, null is passed on as the damage info and no direction
        /// is set.
        /// </summary>
        public void TakeDamageWithDir(object info, Vector3 dir)
        {
            BattleDamageInfo damageInfo = info as BattleDamageInfo;
            if (damageInfo != null)
            {
                damageInfo.Dir = dir;
            }

            TakeDamage(damageInfo);
        }

        /// <summary>
        /// Damage is delivered only as event 0 to the current state; a state that does not handle
        /// it ignores the hit.
        /// </summary>
        public void TakeDamage(BattleDamageInfo info)
        {
            int evID = 0;
            if(stateMachine.CurrentState.DoHandleEvent(evID))
            {
                BattlePawnStateEvParam param = new BattlePawnStateEvParam();
                param.ID = evID;
                param.DamageInfo = info;
                stateMachine.CurrentState.SendEvent(param);
            }
        }

        /// <summary>
        /// Assumes an Animation component. Time and speed are set after CrossFade, so the clip
        /// starts at startTime; speed includes timeScale, so a clip started during Slomo(0.5) at
        /// rate 1 gets 0.5, and StopSlomo later divides it back to 1.
        /// </summary>
        public void PlayAnimation(string animName, float crossFadeTime = 0.2f, float startTime = 0, float playbackSpeedRate = 1f)
        {
            AnimationState anim = GetComponent<Animation>()[animName];
            if (anim == null)
            {
                Debug.LogWarning(this.name + " can't play animation named " + animName + ". Ignore.");
                return;
            }

            GetComponent<Animation>().CrossFade(animName, crossFadeTime);
            anim.time = startTime;
            anim.speed = playbackSpeedRate * timeScale;

            // Chooses the root bone for this clip before the root motion parameters are
            // re-initialised for it.
            ResetRootMotionBone(animName);
            this.RootMotion.InitializeRootMotionParameter(false);
        }

        /// <summary>
        /// Uses the custom root bone named for this clip when one is set, and otherwise goes back
        /// to the default root bone.
        /// </summary>
        void ResetRootMotionBone(string animName)
        {
            if (RootMotionCustomSetting != null)
            {
                var rootBoneName = RootMotionCustomSetting.GetRootBoneName(animName);
                if (rootBoneName != null)
                {
                    SwitchRootBone(rootBoneName.rootBoneName);
                }
                else
                {
                    ResetRootBone();
                }
            }
            else
            {
                ResetRootBone();
            }
        }
        
        public void AnimNotify(string message)
        {
            if (this.CurrentAction != null)
            {
                this.CurrentAction.EventAnimNotify(message);
            }   
        }

        /// <summary>
        /// Returns null when there is no aimed target; this is handed to the squad's attack-effect
        /// count.
        /// </summary>
        BattleSquad GetAttackTargetSquad()
        {
            if (TargetsAiming == null)
            {
                return null;
            }

            return TargetsAiming.OwnerSquad;
        }

        /// <summary>
        /// Reads optional "attachTo", "pos", "rot" and "noAttach" keys; missing or empty JSON gives
        /// the pawn's own transform with zero offset. A pending OverrideEffectParam takes priority
        /// and is used once, even when its effect is suppressed. Otherwise the effect level is
        /// chosen by priority: super skill, then skill (whole-field when several squads are
        /// targeted), then normal.
        /// </summary>
        public void AnimNotifyEmitAttackEffect(string json)
        {
            if (BattleGraphicsConfig.Instance.Config.DisableAttackEffect)
            {
                return;
            }
            object deserializedObj = null;

            string attachTo = string.Empty;
            Vector3 pos = Vector3.zero;
            Vector3 rot = Vector3.zero;
            bool noAttach = false;

            if (!string.IsNullOrEmpty(json))
            {
                deserializedObj = Json.Deserialize(json);
            }

            if (deserializedObj != null)
            {
                attachTo = MiniJsonUtility.DeserializePair<string>(deserializedObj, "attachTo");
                pos = MiniJsonUtility.DeserializePair<Vector3>(deserializedObj, "pos");
                rot = MiniJsonUtility.DeserializePair<Vector3>(deserializedObj, "rot");
                noAttach = MiniJsonUtility.DeserializePair<bool>(deserializedObj, "noAttach");
            }

            Transform attachBone = GetBone(attachTo);
            if (attachBone == null)
            {
                attachBone = this.transform;
            }

            if ( OverrideEffectParam != null )
            {
                if ( ! string.IsNullOrEmpty( OverrideEffectParam.effectPrefabName ) )
                {
                    bool dispEffect = true;

                    if ( OwnerSquad != null )
                    {
                        // The squad decides, from maxPlayTimes and the targeted squad, whether
                        // this emission is still allowed.
                        if ( ! OwnerSquad.CountAttackEffect( OverrideEffectParam.maxPlayTimes, GetAttackTargetSquad() ) )
                        {
                            dispEffect = false;
                        }
                    }

                    if (dispEffect)
                    {
                        // The override's isAttach is inverted here because the argument in that
                        // position is a "no attach" flag, matching noAttach in the normal path.
                        BattleSceneSingletonBase<BattleEffect>.Instance.EmitEffect(OverrideEffectParam.effectPrefabName, attachBone, pos, Quaternion.Euler(rot), ! OverrideEffectParam.isAttach);
                    }
                }

                // Cleared even when the prefab name is empty or the squad refused the effect, so
                // the next notify uses the normal path.
                OverrideEffectParam = null;
            }
            else // 通常演出
            {
                AttackEffectLevel skillLevel = AttackEffectLevel.Normal;

                if (OwnerSquad != null)
                {
                    if (OwnerSquad.IsInvokingSuperSkill())
                    {
                        skillLevel = AttackEffectLevel.SuperSkill;
                    }
                    else if (OwnerSquad.IsInvokingSkill())
                    {
                        skillLevel = AttackEffectLevel.Skill;

                        if (OwnerSquad.IsAttackingTargetMultipleSquad())
                        {
                            skillLevel = AttackEffectLevel.SkillWhole;
                        }
                    }
                }

                if (BattleSceneSingletonBase<BattleEffect>.DoseExist)
                {
                    BattleSceneSingletonBase<BattleEffect>.Instance.EmitAttackEffect(GetPawnAttribute(), skillLevel, attachBone, pos, Quaternion.Euler(rot), noAttach);
                }
            }
        }

        public PawnAttribute GetPawnAttribute()
        {
            return pawnAttribute;
        }


        /// <summary>
        /// Same JSON layout as AnimNotifyEmitAttackEffect plus a required "name"; without a name
        /// nothing is emitted. The scene's effect replacer may substitute another name before
        /// emission.
        /// </summary>
        public void AnimNotifyEmitEffect(string json)
        {
            if (BattleGraphicsConfig.Instance.Config.DisableMoveEffect)
            {
                return;
            }

            object deserializedObj = null;
            
            string name = string.Empty;
            string attachTo = string.Empty;
            Vector3 pos = Vector3.zero;
            Vector3 rot = Vector3.zero;
            bool   noAttach  = false;

            if (!string.IsNullOrEmpty(json))
            {
                deserializedObj = Json.Deserialize(json);
            }
            
            if (deserializedObj != null)
            {
                name = MiniJsonUtility.DeserializePair<string>(deserializedObj, "name");
                attachTo = MiniJsonUtility.DeserializePair<string>(deserializedObj, "attachTo");
                pos = MiniJsonUtility.DeserializePair<Vector3>(deserializedObj, "pos");
                rot = MiniJsonUtility.DeserializePair<Vector3>(deserializedObj, "rot");
                noAttach = MiniJsonUtility.DeserializePair<bool>(deserializedObj, "noAttach");
            }
            
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            if (BattleSceneSingletonBase<BattleEffect>.DoseExist)
            {
                string replaced;
                if (BattleSceneSingletonBase<BattleEffect>.Instance.EffectReplacer != null && BattleSceneSingletonBase<BattleEffect>.Instance.EffectReplacer.Replace(name, out replaced))
                {
                    name = replaced;
                }
            }

            Transform attachBone = GetBone(attachTo);

            if (attachBone == null)
            {
                attachBone = this.transform;
            }

            if (BattleSceneSingletonBase<BattleEffect>.DoseExist)
            {
                BattleSceneSingletonBase<BattleEffect>.Instance.EmitEffect(name, attachBone, pos, Quaternion.Euler(rot), noAttach);
            }
        }

        /// <summary>
        /// Sets both motion types and turns root motion on; the overloads below keep the type they
        /// are not given.
        /// </summary>
        public void EnableRootMotion(RootPositionType posType, RootRotationType rotType)
        {
            RootMotion.positionType = posType;
            RootMotion.rotationType = rotType;
            RootMotion.enabled = true;
        }
        
        public void EnableRootMotion(RootPositionType posType)
        {
            EnableRootMotion(posType, RootMotion.rotationType);
        }

        public void EnableRootMotion(RootRotationType rotType)
        {
            EnableRootMotion(RootMotion.positionType, rotType);
        }        

        public void EnableRootMotion()
        {
            EnableRootMotion(RootMotion.positionType, RootMotion.rotationType);
        }

        public void DisableRootMotion()
        {
            RootMotion.enabled = false;
        }

        /// <summary>
        /// Does nothing when no transform with that name exists under the pawn.
        /// </summary>
        public void SwitchRootBone(string name)
        {
            Transform target = GetBoneTransform(name);
            if (target != null)
            {
                this.RootMotion.SwitchRootBone(target);
            }
        }

        public void ResetRootBone()
        {
            this.RootMotion.ResetRootBone();
        }

        public void EnableIgnoreMotion()
        {
            MotionIgnore.enabled = true;
        }

        public void DisableIgnoreMotion()
        {
            MotionIgnore.enabled = false;
        }

        public void IgnoreMotionByRootMotionBone(string animName, MotionIgnoreTargetFlag targetFlags)
        {
            if (RootMotionCustomSetting != null)
            {
                var rootbone = RootMotionCustomSetting.GetRootBoneName(animName);
                if (rootbone != null)
                {
                    IgnoreMotion(rootbone.rootBoneName, targetFlags);
                }
            }
        }
        
        /// <summary>
        /// Reuses the ignore entry for this bone or creates and registers one. A new entry's
        /// targetBone is null when no bone by that name is found.
        /// </summary>
        public void IgnoreMotion(string boneName , MotionIgnoreTargetFlag targetFlags)
        {
            IgnoreBoneForRegacyAnimation ignoreBone = MotionIgnore.GetIgnoreBone(boneName);
            if (ignoreBone == null)
            {
                ignoreBone = new IgnoreBoneForRegacyAnimation();
                ignoreBone.targetBone = GetBoneTransform(boneName);
                MotionIgnore.AddIgnoreBone(ignoreBone);
            }
            if (ignoreBone != null)
            {
                ignoreBone.SetIgnore(targetFlags);
            }
        }

        /// <summary>
        /// Like IgnoreMotion, this registers an entry for the bone when none exists before clearing
        /// its flags.
        /// </summary>
        public void ClearIgnoreMotion(string boneName)
        {
            IgnoreBoneForRegacyAnimation ignoreBone = MotionIgnore.GetIgnoreBone(boneName);
            if (ignoreBone == null)
            {
                ignoreBone = new IgnoreBoneForRegacyAnimation();
                ignoreBone.targetBone = GetBoneTransform(boneName);
                MotionIgnore.AddIgnoreBone(ignoreBone);
            }
            if (ignoreBone != null)
            {
                ignoreBone.ClearIgnoreAll();
            }
        }

        public void ClearIgnoreMotionAll()
        {
            MotionIgnore.ClearIgnoreAll();
        }

        /// <summary>
        /// Checks the bones cached by earlier calls first, then searches the hierarchy and caches
        /// the first match. GetComponentsInChildren without includeInactive skips inactive objects.
        /// </summary>
        private Transform GetBoneTransform(string boneName)
        {
            Transform target = boneList.Find(x => x.name == boneName);
            if (target != null)
            {
                return target;
            }

            Transform[] tarray = GetComponentsInChildren<Transform>();
            foreach (Transform t in tarray)
            {
                if (t.name == boneName)
                {
                    boneList.Add(t);
                    return t;
                }
            }
            return null;
        }

        /// <summary>
        /// Restores any running slow motion first, so speeds are not scaled twice, then scales
        /// every clip's speed and schedules StopSlomo after duration seconds.
        /// </summary>
        public void Slomo(float inTimeScale, float duration)
        {
            this.StopSlomo();

            this.timeScale = inTimeScale;

            foreach (AnimationState anim in GetComponent<Animation>())
            {
                anim.speed *= inTimeScale;
            }

            this.Invoke("StopSlomo", duration);
        }

        /// <summary>
        /// Divides each clip's speed by the factor that was applied. With no slow motion running
        /// the factor is 1 and speeds are unchanged.
        /// </summary>
        public void StopSlomo()
        {
            float slomoScale = this.timeScale;

            this.timeScale = 1;

            foreach (AnimationState anim in GetComponent<Animation>())
            {
                anim.speed /= slomoScale;
            }

            if (this.IsInvoking("StopSlomo"))
            {
                this.CancelInvoke("StopSlomo");
            }
        }

        /// <summary>
        /// Prefers the character renderer's bounds, then the collider's, and otherwise a 1×1×1 box
        /// at the pawn's position.
        /// </summary>
        public Bounds BoundingBox
        {
            get
            {
                if (CharaRendrerer != null)
                {
                    return CharaRendrerer.bounds;
                }
                else if (GetComponent<Collider>() != null)
                {
                    return GetComponent<Collider>().bounds;
                }
                
                return new Bounds(transform.position, new Vector3(1, 1, 1));
            }
        }

        public Bounds GetBoundingBox()
        {
            return BoundingBox;
        }

        /// <summary>
        /// Half the largest extent of the bounding box; a box of size (2,4,1) gives 2.
        /// </summary>
        public float BoundingSphereRadius
        {
            get
            {
                Bounds box = BoundingBox;
                return Mathf.Max(box.size.x / 2, Mathf.Max(box.size.y / 2, box.size.z / 2));
            }
        }

        /// <summary>
        /// Tests the segment against a sphere at the box centre with BoundingSphereRadius.
        /// </summary>
        public float IsLineHit(Vector3 start, Vector3 dest)
        {
            Bounds box = BoundingBox;

            return BattlePawn.CheckHitWithSphereAndLine(box.center, BoundingSphereRadius, start, dest);
        }

        /// <summary>
        /// Returns 0 when lineStart is inside the sphere, -1 for a miss, and otherwise the distance
        /// from lineStart to the sphere's near surface measured along the centre direction.
        /// Example: centre (0,0,5), radius 1, segment (0,0,0) to (0,0,10): perpendicular distance
        /// 0, result 5 - 1 = 4, which is within the length 10.
        /// </summary>
        public static float CheckHitWithSphereAndLine(Vector3 spherePos, float sphereRadius, Vector3 lineStart, Vector3 lineEnd)
        {
            Vector3 a = spherePos - lineStart;
            float r2 = sphereRadius * sphereRadius;
            float a2 = a.sqrMagnitude;
            if (a2 < r2)
            {
                return 0;
            }

            Vector3 b = lineEnd - lineStart;
            float ab = Vector3.Dot(b, a);

            // |a|・|a|の中で|b|∥aの成分は （|a|・cosθ）= |b|・|a| / |b|
            // 球の位置がこの値以下ならば、球はstartより線の手前側にある
            if (ab < 0)
            {
                return -1;
            }

            //球の位置と線の任意の一点で線分に直行する成分 |b|⊥|a| = (a×b) / |b|
            Vector3 abxy = Vector3.Cross(b, a);
            float ab2 = Mathf.Abs(abxy.magnitude);
            // A minimum of 0.01 keeps the division below finite for a zero-length segment.
            float b2 = Mathf.Max(b.magnitude, 0.01f);
            float bxyAbnorm = ab2 / b2;

            // 球と線の距離が球の半径以下ならばあたり
            if (bxyAbnorm > sphereRadius)
            {
                return -1;
            }

            // Distance to the centre minus the radius; a segment shorter than this does not reach
            // the sphere.
            float distance = Mathf.Sqrt(a2) - sphereRadius;
            
            if (distance > b2)
            {
                return -1;
            }

            return distance;
        }

        /// <summary>
        /// Unlike GetBoneTransform this searches on every call without caching, and an empty name
        /// returns null so the callers fall back to the pawn's transform.
        /// </summary>
        public Transform GetBone(string boneName)
        {
            if (string.IsNullOrEmpty(boneName))
            {
                return null;
            }

            Transform[] ts = gameObject.GetComponentsInChildren<Transform>();
            foreach (Transform t in ts)
            {
                if (t.gameObject.name == boneName)
                {
                    return t;
                }
            }
            return null;
        }
        
        Renderer _charaRenderer;
        /// <summary>
        /// Takes the first SkinnedMeshRenderer found directly on a meshObjs entry, not on its
        /// children, and caches it. When none exists the cache stays null, so the error is logged
        /// on every access.
        /// </summary>
        Renderer CharaRendrerer
        {
            get
            {
                if (_charaRenderer != null)
                {
                    return _charaRenderer;
                }

                Renderer charaRenderer = null;
                
                foreach (var meshObj in MeshObjs)
                {
                    var r = meshObj.GetComponent<SkinnedMeshRenderer>();
                    if (r != null)
                    {
                        charaRenderer = r;
                        break;
                    }
                }
                
                if (charaRenderer == null)
                {
                    Debug.LogError("chara skin mesh renderer is not found");
                }
                
                _charaRenderer = charaRenderer;
                
                return _charaRenderer;
            }
        }

        /// <summary>
        /// Reads or sets the layer of the character renderer's GameObject; this requires that
        /// renderer to exist.
        /// </summary>
        public int CharaRendererLayer
        {
            set
            {
                CharaRendrerer.gameObject.layer = value;
            }
            
            get
            {
               return CharaRendrerer.gameObject.layer;
            }
        }

        /// <summary>
        /// Active only with debugActionChangeLog set, and DoAction and StopAction call it only in
        /// debug builds. Newest entries go to index 0 and the oldest is dropped past the limit:
        /// with a limit of 10, the eleventh entry removes the first one logged.
        /// </summary>
        private void LogActionHistory(string actionName, bool bBegin)
        {
            if (debugActionChangeLog)
            {
                if (histories == null)
                {
                    histories = new List<ActionHistory>();
                }
                ActionHistory history;
                history.actionName = actionName;
                history.bBegin = bBegin;
                history.frameCount = Time.frameCount;
                history.realTime = Time.time;
                histories.Insert(0, history);
                
                if (histories.Count > debugMaxActionHistoryNum)
                {
                    histories.RemoveAt(histories.Count - 1);
                }
                currentHistory = (currentHistory + 1) % debugMaxActionHistoryNum;
                ++totalActionChangeCount;
            }
        }
    }
}
