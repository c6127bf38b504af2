/*
 * Plays the versus cut-in of two character rows, player names, title, flash, shake and lightning
 * over a back plane textured with the captured screen. A scene transition spawns it, calls
 * Initialize with both players and SetBackTexture, and the rank match transition also calls
 * SetRival; the transition then runs StartSceneOut followed by StartSceneIn. If Start finds it
 * uninitialized, it plays both phases on its own. StartSceneOut loads the sound bank and brings
 * the elements in, StartSceneIn fades them out and unloads the bank, and Awake hides the animated
 * parts and fits the back plane to the screen aspect.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Landetix.Model.Battle;
using Landetix.Model.Character;
using Landetix.GameComponent.Common.Particle;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;

namespace Landetix.GameComponent.Battle.Prologue
{
    public class BattleProloguePvpController : GameBehaviour, IBattlePrologueController
    {
        [SerializeField]
        private UILabel nameALabel;

        [SerializeField]
        private UILabel nameBLabel;


        [SerializeField]
        private UILabel nameRivalLabel;
        
        [SerializeField]
        private GameObject cameraObject;
        
        /// <summary>
        /// Draws the captured screen set by SetBackTexture; the texture it holds is destroyed in
        /// OnDestroy.
        /// </summary>
        [SerializeField]
        private Material backMaterial;

        [SerializeField]
        private GameObject backPlaneObject;

        [SerializeField]
        private GameObject backPlaneScaleObject;

        [SerializeField]
        private GameObject titleObject;

        [SerializeField]
        private GameObject contentsObject;

        [SerializeField]
        private GameObject topNameObject;

        [SerializeField]
        private GameObject bottomNameObject;

        [SerializeField]
        private GameObject rivalNameObject;

        [SerializeField]
        private GameObject shakeAObject;

        [SerializeField]
        private GameObject shakeBObject;

        [SerializeField]
        private GameObject flashObject;

        [SerializeField]
        private CharacterListSelectController topCharacters;

        [SerializeField]
        private CharacterListSelectController bottomCharacters;

        [SerializeField]
        private GameObject leftMaskObject;

        [SerializeField]
        private GameObject rightMaskObject;

        [SerializeField]
        private GameObject fadeAObject;

        [SerializeField]
        private GameObject fadeBObject;

        [SerializeField]
        private GameObject charaOffsetBObject;

        [SerializeField]
        private GameObject nameOffsetAObject;

        [SerializeField]
        private GameObject nameOffsetBObject;

        [SerializeField]
        private GameObject lightningObject;

        [SerializeField]
        private GameObject lightningOffset1;

        [SerializeField]
        private GameObject lightningOffset2;

        /// <summary>
        /// Appended to the UI effect prefab folder path when the two lightning particles are
        /// spawned.
        /// </summary>
        [SerializeField]
        private string lightningPrefabName;

        [SerializeField]
        private UITexture topMask;

        [SerializeField]
        private UITexture topMaskR;

        [SerializeField]
        private UITexture bottomMask;

        [SerializeField]
        private UITexture bottomMaskL;

        /// <summary>
        /// Seconds between starting the lightning and starting the fade-outs in StartSceneIn.
        /// </summary>
        [SerializeField]
        private float lightningTime = 0.2f;

        /// <summary>
        /// Chooses rivalNameObject over topNameObject in StartSceneOut; SetRival overwrites the
        /// serialized value.
        /// </summary>
        [SerializeField]
        private bool isRival;

        /// <summary>
        /// Set by either Initialize overload; Start reads it to decide whether to autoplay, and
        /// LoadBank to decide whether to wait for the bank.
        /// </summary>
        private bool isInitialized = false;

        /// <summary>
        /// Row sizes used by GetWaitCharacter; they keep 5 unless the list overload of Initialize
        /// sets them.
        /// </summary>
        private int countA = 5;
        private int countB = 5;

        void Awake()
        {
            // Awake runs when the prefab is instantiated, before the transition calls Initialize,
            // so these stay hidden until StartSceneOut reveals them.
            topNameObject.SetActive(false);
            bottomNameObject.SetActive(false);
            rivalNameObject.SetActive(false);
            titleObject.SetActive(false);
            contentsObject.SetActive(false);

            SetScreenScale();
        }

        #region Initialize
        public void Initialize(IBattlePlayerBase playerA, IBattlePlayerBase playerB, bool bFirstOrder)
        {
            // Each list has the leader first; a list is null when that player's unit has no
            // characters.
            List<CharacterModel> modelsA = GetCharacterList(playerA);
            List<CharacterModel> modelsB = GetCharacterList(playerB);

            if (modelsA != null || modelsB != null)
            {
                Initialize(modelsA, modelsB, false);

                nameALabel.text = playerA.Name;
                nameBLabel.text = playerB.Name;

                // Set to player B's name, the same player shown in the top row.
                nameRivalLabel.text = playerB.Name;
            }

            SetupMaskTextures();

            isInitialized = true;
        }

        public void Initialize(List<CharacterModel> charaListA, List<CharacterModel> charaListB, bool bFirstOrder)
        {
            if (charaListA != null || charaListB != null)
            {
                // Player B fills the top row and player A the bottom row.
                topCharacters.Initialize(charaListB);
                bottomCharacters.Initialize(charaListA);

                countA = charaListA.Count;
                countB = charaListB.Count;
            }

            SetupMaskTextures();

            isInitialized = true;
        }

        public void SetRival(bool isRival)
        {
            this.isRival = isRival;
        }

        private void SetupMaskTextures()
        {
            // Both masks come from the shared resource cache; the background mask goes to topMask
            // and bottomMask, the VS mask to topMaskR and bottomMaskL.
            Texture texMask = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>("Textures/Pvp/Battle/Prologue/Mask/VSMask.png");
            Texture texBGMask = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>("Textures/Pvp/Battle/Prologue/Mask/VSBGMask.png");

            topMask.mainTexture = texBGMask;
            topMaskR.mainTexture = texMask;

            bottomMask.mainTexture = texBGMask;
            bottomMaskL.mainTexture = texMask;
        }

        private List<CharacterModel> GetCharacterList(IBattlePlayerBase player)
        {
            IBattleUnit iUnit = player.GetUnitIF();
            List<IBattleChara> iCharaList = iUnit.GetCharasIF();

            if (iCharaList.Count != 0)
            {
                List<uint> charaIDs = new List<uint>();

                // The leader ID goes first and the loop skips the leader by reference, so charas
                // [X, L, Y] with leader L give IDs [L, X, Y].
                IBattleChara iLeader = iUnit.GetLeaderCharaIF();
                charaIDs.Add((uint)iLeader.GetCharaId());
                foreach (IBattleChara iChara in iCharaList)
                {
                    if (iChara != iLeader)
                    {
                        charaIDs.Add((uint)iChara.GetCharaId());
                    }
                }

                return GetCharacterList(charaIDs);
            }

            return null;
        }

        private List<CharacterModel> GetCharacterList(List<uint> charaIDs)
        {
            if (charaIDs.Count != 0)
            {
                List<CharacterModel> models = new List<CharacterModel>();
                CharacterBuilder builder = new CharacterBuilder();

                foreach (var charaId in charaIDs)
                {
                    // Builds one CharacterModel per ID in the same order, so the leader stays
                    // first.
                    models.Add(builder.BuildByCharacterID(charaId));
                }

                return models;
            }

            return null;
        }
        #endregion

        #region Common

        void Start()
        {
            // A transition calls Initialize right after spawning, before Start runs, so the
            // autoplay path plays only when nothing initialized the controller.
            if (!isInitialized)
            {
                StartCoroutine(StartSceneAll());
            }
        }

        public IEnumerator StartSceneOut()
        {
            Animation animLeftMask = leftMaskObject.GetComponent<Animation>();
            Animation animRightMask = rightMaskObject.GetComponent<Animation>();
            Animation animTitle = titleObject.GetComponent<Animation>();
            Animation animShakeA = shakeAObject.GetComponent<Animation>();
            Animation animShakeB = shakeBObject.GetComponent<Animation>();

            Animation animTopName = topNameObject.GetComponent<Animation>();
            Animation animBottomName = bottomNameObject.GetComponent<Animation>();
            Animation animRivalName = rivalNameObject.GetComponent<Animation>();

            Camera cameraComponent = cameraObject.GetComponent<Camera>();
            // Solid colour clearing while the cut-in comes in; StartSceneIn switches the same
            // camera to depth-only clearing.
            cameraComponent.clearFlags = CameraClearFlags.SolidColor;

            //Load
            IEnumerator iter = LoadBank();
            // Advanced by hand so the bank wait runs inside this coroutine, one frame per step.
            while (iter.MoveNext())
            {
                yield return 0;
            }

            DeALAudio.Instance.Play("WarField3DSE", "BattleStartCutin_Before");
            contentsObject.SetActive(true);

            animLeftMask.Play("Fadeout");
            animRightMask.Play("Fadeout");

            // 1/15 s, about 0.067 s, between the mask fades and the character fade-ins.
            yield return new WaitForSeconds(1 / 15f);

            // Both row fade-ins are started without waiting on them; the timed wait below covers
            // their length.
            StartCoroutine(bottomCharacters.Fadein());
            StartCoroutine(topCharacters.Fadein());

            yield return new WaitForSeconds(GetWaitCharacter());

            if (!isRival)
            {
                topNameObject.SetActive(true);
                animTopName.Play("Fadein");
            }
            else
            {
                rivalNameObject.SetActive(true);
                animRivalName.Play("Fadein");
            }

            bottomNameObject.SetActive(true);

            titleObject.SetActive(true);
            animTitle.Play("Fadein");

            animBottomName.Play("Fadein");
            flashObject.GetComponent<Animation>().Play("Bloom");
            
            // Only the title animation gates the shake; the name fades and flash are not waited
            // on.
            while (animTitle.isPlaying)
            {
                yield return 0;
            }

            animShakeA.Play("Shake");
            animShakeB.Play("Shake");

            // 3/30 s, that is 0.1 s, after the shake starts.
            yield return new WaitForSeconds(3 / 30f);

            yield return 0;
        }

        float GetWaitCharacter()
        {
            // One thirtieth of a second per character in the longer row: counts 4 and 6 give 6/30
            // = 0.2 s, the default 5 gives about 0.167 s.
            return Mathf.Max(countA, countB) * 1f / 30f;
        }

        public IEnumerator StartSceneIn()
        {
            Animation animTitle = titleObject.GetComponent<Animation>();
            Animation animLightning = lightningObject.GetComponent<Animation>();
            Animation animBackPlane = backPlaneObject.GetComponent<Animation>();

            Animation animFadeA = fadeAObject.GetComponent<Animation>();
            Animation animFadeB = fadeBObject.GetComponent<Animation>();

            Animation animCharaOffsetB = charaOffsetBObject.GetComponent<Animation>();
            Animation animNameOffsetA = nameOffsetAObject.GetComponent<Animation>();
            Animation animNameOffsetB = nameOffsetBObject.GetComponent<Animation>();

            Camera cameraComponent = cameraObject.GetComponent<Camera>();
            // Depth-only clearing keeps the colour already drawn by cameras rendered before this
            // one, so that image stays visible behind the elements as they fade.
            cameraComponent.clearFlags = CameraClearFlags.Depth;

            DeALAudio.Instance.Play("WarField3DSE", "BattleStartCutin_After");

            //Lightning
            lightningObject.SetActive(true);
            // Starts the sprite fully transparent so its animation brings it in.
            lightningObject.GetComponent<UISprite>().alpha = 0f;
            animLightning.Play("Lightning");

            // Both particles use the same prefab, one at each offset.
            ParticlePrefabManager.AddChild(lightningOffset1, "Prefabs/Battle/Effects/UIEffect/" + lightningPrefabName);
            ParticlePrefabManager.AddChild(lightningOffset2, "Prefabs/Battle/Effects/UIEffect/" + lightningPrefabName);

            yield return new WaitForSeconds(lightningTime);

            //Fadeout
            animTitle.Play("Fadeout");

            animFadeA.Play("Fadeout");
            animFadeB.Play("Fadeout");

            animCharaOffsetB.Play("Fadeout");
            animBackPlane.Play("Fadeout");

            animNameOffsetA.Play("Fadeout");
            animNameOffsetB.Play("Fadeout");

            // Only the back plane animation marks the end of the fade-outs; the other fade-outs
            // are not checked.
            while (animBackPlane.isPlaying)
            {
                yield return 0;
            }

            // Releases the bank loaded in StartSceneOut once the fades are over.
            IEnumerator iter = UnloadBank();
            while (iter.MoveNext())
            {
                yield return 0;
            }
            
            yield return 0;
        }
        #endregion

        #region Options
        public void SetBackTexture(Texture tex)
        {
            // A null texture or missing material leaves the material's current texture in place.
            if (backMaterial != null && tex != null)
            {
                backMaterial.mainTexture = tex;
            }
        }
        #endregion

        private IEnumerator StartSceneAll()
        {
            // WaitForSeconds with zero still yields, so each phase starts on a later frame; the
            // two phases run back to back.
            yield return new WaitForSeconds(0.0f);
            yield return StartCoroutine(StartSceneOut());

            yield return new WaitForSeconds(0.0f);
            yield return StartCoroutine(StartSceneIn());

            yield return new WaitForSeconds(0.0f);
            yield return 0;
        }

        #region Bank
        private IEnumerator LoadBank()
        {
            DeALAudio.Instance.LoadBank("WarField3DSE");

            // On the autoplay path the load is only requested, not awaited, so the sequence goes
            // on after one frame.
            if (isInitialized)
            {
                while (!DeALAudio.Instance.IsBankLoaded("WarField3DSE"))
            {
                yield return 0;
            }
            }

            yield return 0;
        }

        private IEnumerator UnloadBank()
        {
            DeALAudio.Instance.UnloadBank("WarField3DSE");
            yield return 0;
        }
        #endregion

        //Re;追加処理
        void SetScreenScale()
        {

            int screenWidth = Screen.width;
            int screenHeight = Screen.height;

            Debug.Log("width:" + screenWidth);
            Debug.Log("height:" + screenHeight);

            // Width over height, e.g. 1920 by 1080 gives about 1.778 and 1080 by 1920 gives
            // 0.5625.
            float f = ((float)screenWidth / (float)screenHeight);//画面縦横の比率

            // At or above 0.6666667 the plane stretches in X: 1.778 / 0.6667 is about 2.667; below
            // it the plane stretches in Y: 0.6667 / 0.5625 is about 1.185; a ratio of exactly
            // 0.6666667 leaves scale (1, 1, 1).
            if (f >= 0.6666667f)//横長
            {
                backPlaneScaleObject.transform.localScale = new Vector3((f / 0.6666667f), 1f, 1f);
            }
            else//縦長
            {
                backPlaneScaleObject.transform.localScale = new Vector3(1f, (0.6666667f / f), 1f);
            }
        }

        float GetOthroGraphSize()
        {
            // Uses the camera that renders this object's layer; with none found the size falls
            // back to 1.
            Camera currentCamera = NGUITools.FindCameraForLayer(gameObject.layer);

            if (currentCamera != null)
            {
                return currentCamera.orthographicSize;
            }

            return 1f;
        }

        float GetHeightSize()
        {
            // Full visible height in world units, e.g. orthographic size 5 gives 10.
            return GetOthroGraphSize() * 2f;
        }

        float GetWidthSize()
        {
            // Full visible width, e.g. a 16:9 screen with orthographic size 1 gives about 3.556.
            return ((float)Screen.width / (float)Screen.height) * GetOthroGraphSize() * 2f;
        }

        void OnDestroy()
        {
            // DestroyImmediate with assets allowed removes whatever texture the material holds,
            // which after SetBackTexture is the transition's screen capture, and the material
            // reference is then dropped.
            GameObject.DestroyImmediate(backMaterial.mainTexture, true);
            backMaterial = null;
        }
    }
}
