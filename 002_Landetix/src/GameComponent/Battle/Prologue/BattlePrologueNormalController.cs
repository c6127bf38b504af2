/*
 * Plays the standard versus-battle intro cut-in for two characters. StartSceneOut fades in a black
 * fill, both character stills, the title and an optional order badge, and then shakes the layout
 * with a flash and particle effects. StartSceneIn fires lightning effects, fades everything out
 * and unloads the "WarField3DSE" bank that the out half loaded. Initialize fills in both names and
 * character materials and sets isInitialized, which stops Start from running its own preview loop.
 * Awake hides the layers and stretches the back plane to fit the screen aspect.
 */
using System.Collections;
using System.Collections.Generic;
using Landetix.Library.Resource;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.Particle;
using Landetix.Model;
using TeldaRel;
using Landetix.Model.Battle;
using Landetix.Model.Character;
using UnityEngine;
using ResourcePath = Landetix.Library.Resource.Path;

namespace Landetix.GameComponent.Battle.Prologue
{
	public class BattlePrologueNormalController : GameBehaviour,IBattlePrologueController
	{
		[SerializeField]
		private UILabel nameALabel = null;
		[SerializeField]
		private UILabel nameBLabel = null;
		[SerializeField]
		private UITexture charaATexture = null;
		[SerializeField]
		private UITexture charaBTexture = null;
		[SerializeField]
		private Material backMaterial = null;
		
		[SerializeField]
		private GameObject charaAObject = null;
		[SerializeField]
		private GameObject charaBObject = null;
		[SerializeField]
		private GameObject titleObject = null;
		[SerializeField]
		private GameObject cameraObject = null;
		[SerializeField]
		private GameObject blackFillObject = null;
		[SerializeField]
		private GameObject orderObject = null;
		[SerializeField]
		private GameObject orderBloomObject = null;
		[SerializeField]
		private GameObject lightningObject = null;
		[SerializeField]
		private GameObject contentsAObject = null;
		[SerializeField]
		private GameObject contentsBObject = null;
        [SerializeField]
        private GameObject fillObject1 = null;
        [SerializeField]
        private GameObject fillObject2 = null;
        [SerializeField]
        private GameObject backPlaneObject = null;
        [SerializeField]
        private GameObject backPlaneScaleObject = null;
        [SerializeField]
        private GameObject flashObject = null;
        [SerializeField]
        private GameObject effectOffset = null;

        [SerializeField]
        private GameObject lightningOffset1 = null;
        [SerializeField]
        private GameObject lightningOffset2 = null;

        [SerializeField]
        private string fireEffectPrefabName = null;

        [SerializeField]
        private string ringEffectPrefabName = null;

        [SerializeField]
        private string lightningPrefabName = null;

        /// <summary>
        /// Set only by Initialize. It decides whether Start runs the preview and whether LoadBank
        /// waits for the bank.
        /// </summary>
        private bool isInitialized = false;

        /// <summary>
        /// Timings are scaled down by 1.5; for example 0.5 / 1.5 is about 0.333 s before the
        /// characters appear.
        /// </summary>
        [SerializeField]
        private float startCharaTime =  0.5f / 1.5f; 
        [SerializeField]
        private float startTitleTime =  0.4f / 1.5f; 
        [SerializeField]
        private float shakeWaitTime =  0.3f / 1.5f ;
        [SerializeField]
        private float shakeTime =  1.2f / 1.5f ;
        [SerializeField]
        private float orderBloomTime =  1.2f / 1.5f ;
        [SerializeField]
        private float lightningWaitTime =  0.15f / 1.5f ;
        [SerializeField]
        private float lightningTime =  0.3f / 1.5f ;

        /// <summary>
        /// When false, the order object is never shown or animated.
        /// </summary>
        [SerializeField]
        private bool firstOrder = true;


        /// <summary>
        /// Keeps the contents, back plane and black fill hidden until a sequence turns them on.
        /// </summary>
        void Awake()
        {
            contentsAObject.SetActive(false);
            contentsBObject.SetActive(false);
            backPlaneObject.SetActive(false);
            blackFillObject.SetActive(false);

            SetScreenScale();
        }

		/// <summary>
		/// With isNpcWarField, the localized text is appended after a space to both names. Each
		/// texture's current material supplies only _SecondMaskTex to its replacement.
		/// </summary>
		public void Initialize( IBattleChara charaA , IBattleChara charaB, bool bFirsrOrder=true, bool isNpcWarField = false)
		{
			nameALabel.text = charaA.GetName();
			nameBLabel.text = charaB.GetName();
            firstOrder = bFirsrOrder;
            
            if (isNpcWarField)
            {
                string fp = TeldaRel.Localize.Text.Get("battle.npc_force_of");
                nameALabel.text = nameALabel.text + " " + fp;
                nameBLabel.text = nameBLabel.text + " " + fp;
            }

			charaATexture.material = ReplaceMaterial( charaATexture.material, (uint)charaA.GetCharaId() );
			charaBTexture.material = ReplaceMaterial( charaBTexture.material, (uint)charaB.GetCharaId() );

            isInitialized = true;
		}

		public void SetCameraObject( GameObject cameraObject )
		{
			this.cameraObject = cameraObject;
		}

		/// <summary>
		/// Without Initialize the prefab previews its whole out/in cycle on its own.
		/// </summary>
		void Start()
		{
			if( isInitialized == false )
			{
				StartCoroutine(StartSceneAll());
			}
		}

		/// <summary>
		/// The caller resumes after a fixed 1.5 s while PlaySceneOut keeps running in its own
		/// coroutine.
		/// </summary>
		public IEnumerator StartSceneOut()
		{
			StartCoroutine(PlaySceneOut());
			yield return new WaitForSeconds( 1.5f );
		}
		
		/// <summary>
		/// Layers are activated at zero alpha so that their Fadein clips control when they show.
		/// </summary>
		IEnumerator PlaySceneOut()
		{
            backPlaneObject.SetActive(true);
			contentsAObject.SetActive(true);
			contentsBObject.SetActive(true);
			blackFillObject.SetActive(true);
			
			UIWidget widgetTitle = titleObject.GetComponent<UIWidget>();
			UIWidget widgetCharA = charaAObject.GetComponent<UIWidget>();
			UIWidget widgetCharB = charaBObject.GetComponent<UIWidget>();
            UITexture texBlackFill = blackFillObject.GetComponent<UITexture>();
			
			Animation animTitle = titleObject.GetComponent<Animation>();
			Animation animCharA = charaAObject.GetComponent<Animation>();
			Animation animCharB = charaBObject.GetComponent<Animation>();
            Animation animBlackFill = blackFillObject.GetComponent<Animation>();
            Camera    cameraComponent = cameraObject.GetComponent<Camera>();
			
			widgetTitle.alpha = 0.0f;
			widgetCharA.alpha = 0.0f;
			widgetCharB.alpha = 0.0f;
            texBlackFill.alpha = 0.0f;

            orderObject.SetActive(false);
            orderBloomObject.SetActive( false );
            fillObject1.SetActive(false);
            fillObject2.SetActive(false);

            cameraComponent.clearFlags = CameraClearFlags.Color;

            animBlackFill.Play("Fadein");

            // Runs LoadBank one frame per step inside this coroutine. The "Before" sound that
            // follows is played from the bank loaded here.
            IEnumerator iter = LoadBank();
            while (iter.MoveNext()) { yield return 0; }

            DeALAudio.Instance.Play( "WarField3DSE" , "BattleStartCutin_Before" );

            // The fire effect is removed when the shake starts.
            GameObject goFire = ParticlePrefabManager.AddChild(effectOffset, "Prefabs/Battle/Effects/UIEffect/" + fireEffectPrefabName);
            
			yield return new WaitForSeconds( startCharaTime );

			widgetCharA.alpha = 1.0f;
            widgetCharB.alpha = 1.0f;
			animCharA.Play( "Fadein" );
			animCharB.Play( "Fadein" );
			
			yield return new WaitForSeconds( startTitleTime );
			widgetTitle.alpha = 1.0f;
			animTitle.Play( "Fadein" );

            if (firstOrder)
            {
                orderObject.SetActive(true);
                orderObject.GetComponent<Animation>().Play("Fadein");
            }
            
			// The shake waits until the title and both character fade-ins have finished, however
			// long those clips are.
			while( animTitle.isPlaying || animCharA.isPlaying || animCharB.isPlaying )
			{
				yield return 0;
			}
			
            yield return new WaitForSeconds( shakeWaitTime );

            Debug.Log("shakeWaitTime");

            // The black fill fades out while the flash, the shake, both fills and the ring effect
            // all start together.
            animBlackFill.Play("Fadeout");

            GameObject flash = flashObject; 
            flash.GetComponent<Animation>().Play("Bloom");
            
			contentsAObject.GetComponent<Animation>().Play( "Shake" );
			contentsBObject.GetComponent<Animation>().Play( "Shake" );

            fillObject1.SetActive(true);
            fillObject2.SetActive(true);

            GameObject goRing = ParticlePrefabManager.AddChild(effectOffset, "Prefabs/Battle/Effects/UIEffect/" + ringEffectPrefabName);

            GameObject.Destroy(goFire);
			yield return new WaitForSeconds( shakeTime );

            // This runs when firstOrder is true and comes after shakeTime, so the badge blooms
            // once the shake window has passed.
            if (firstOrder)
            {
                orderBloomObject.SetActive(true);
                orderObject.SetActive(true);
                orderObject.GetComponent<Animation>().Play("Bloom");
            }

            yield return new WaitForSeconds(orderBloomTime);

            yield return new WaitForSeconds(0.1f);
            yield return 0;
		}
		

		/// <summary>
		/// Plays the "After" sound from the bank loaded in PlaySceneOut, so it has to follow the
		/// out half. The bank is unloaded only at the end.
		/// </summary>
		public IEnumerator StartSceneIn()
		{
            backPlaneObject.SetActive(true);
			contentsAObject.SetActive(true);
			contentsBObject.SetActive(true);

			UISprite spriteLightning = lightningObject.GetComponent<UISprite>();
			
			Animation animTitle = titleObject.GetComponent<Animation>();
			Animation animCharA = charaAObject.GetComponent<Animation>();
			Animation animCharB = charaBObject.GetComponent<Animation>();
			Animation animLightning = lightningObject.GetComponent<Animation>();
            Animation animBackPlane = backPlaneObject.GetComponent<Animation>();
            Camera cameraComponent = cameraObject.GetComponent<Camera>();
            // Depth here, where PlaySceneOut used Color.
            cameraComponent.clearFlags = CameraClearFlags.Depth;

            DeALAudio.Instance.Play("WarField3DSE", "BattleStartCutin_After");

			// The lightning stays hidden until lightningWaitTime after the title starts fading
			// out.
			lightningObject.SetActive( false );
			spriteLightning.alpha = 0.0f;

            // One frame passes before the title fade-out begins.
            yield return new WaitForEndOfFrame();

			animTitle.Play( "Fadeout" );

            yield return new WaitForSeconds( lightningWaitTime );
			lightningObject.SetActive( true );
			spriteLightning.alpha = 0.0f;
			animLightning.Play( "Lightning" );

            // One lightning particle is placed at each offset, using the same prefab.
            GameObject goLightning1 = ParticlePrefabManager.AddChild(lightningOffset1, "Prefabs/Battle/Effects/UIEffect/" + lightningPrefabName);
            GameObject goLightning2 = ParticlePrefabManager.AddChild(lightningOffset2, "Prefabs/Battle/Effects/UIEffect/" + lightningPrefabName);

            yield return new WaitForSeconds( lightningTime );
            
			animCharA.Play( "Fadeout" );
			animCharB.Play( "Fadeout" );
			animBackPlane.Play( "Fadeout" );

			// The bank is unloaded only after the back plane and both characters have finished
			// fading out.
			while( 	animBackPlane.isPlaying ||
					animCharA.isPlaying ||
					animCharB.isPlaying )
			{
				yield return 0;
			}

            IEnumerator iter = UnloadBank();
            while (iter.MoveNext()) { yield return 0; }

            yield return new WaitForSeconds(0.1f);
			yield return 0;
		}
		

		/// <summary>
		/// Changes the texture on the shared backMaterial. A null texture or a null material leaves
		/// it unchanged.
		/// </summary>
		public void SetBackTexture( Texture tex )
		{
			if( backMaterial != null && tex != null )
			{
				backMaterial.mainTexture = tex;
			}
		}
		
		/// <summary>
		/// Preview used when nothing called Initialize: 1 s pause, out half, 1 s pause, in half, 1
		/// s pause.
		/// </summary>
		IEnumerator StartSceneAll() 
		{
			yield return new WaitForSeconds( 1.0f );
			yield return StartCoroutine( StartSceneOut() );
			
			yield return new WaitForSeconds( 1.0f );
			yield return StartCoroutine( StartSceneIn() );
			
			yield return new WaitForSeconds( 1.0f );
			yield return 0;
		}
		
		/// <summary>
		/// LoadBank is always requested. The frame-by-frame wait for it to finish happens only when
		/// isInitialized is true.
		/// </summary>
		IEnumerator LoadBank()
		{
			TeldaRel.Singleton<DeALAudio>.Instance.LoadBank("WarField3DSE");
			if( isInitialized )
			{
				while(TeldaRel.Singleton<DeALAudio>.Instance.IsBankLoaded("WarField3DSE") == false)
				{
					yield return 0;
				}
			}

			yield return 0;
		}
		
		IEnumerator UnloadBank()
		{
			TeldaRel.Singleton<DeALAudio>.Instance.UnloadBank("WarField3DSE");
			yield return 0;
		}


		/// <summary>
		/// Builds a new material on the named shader with charaID's bust-up still and mask, both
		/// clamped. If either texture is missing, it logs the still's path and returns the material
		/// without them.
		/// </summary>
		Material ReplaceMaterial( Material mat , uint charaID )
		{
			Material material = new Material( Shader.Find("Landetix/CharacterDetail/2MaskedColoredFaded") );
			if( material != null )
			{
                uint id = charaID;
				string texStillPath = ResourcePath.Character.BustUpStill(id);
				Texture2D texStill = CachedResourceManager.Instance.ResourceCache.GetResource<Texture2D>(texStillPath);
				string texStillMaskPath = ResourcePath.Character.BustUpStillMask(id);
				Texture2D texStillMask = CachedResourceManager.Instance.ResourceCache.GetResource<Texture2D>(texStillMaskPath);
				
				if( texStill != null && texStillMask != null )
				{
					texStill.wrapMode = TextureWrapMode.Clamp;
					texStillMask.wrapMode = TextureWrapMode.Clamp;
					material.SetTexture( "_MainTex" , texStill );
					material.SetTexture( "_MaskTex" , texStillMask );
					
					if( mat != null )
					{
						material.SetTexture("_SecondMaskTex", mat.GetTexture("_SecondMaskTex") );
					}
				}
				else
				{
					Debug.LogError("failed to load assetbundle textue : " + texStillPath );
				}
				
			}
			return material;
		}

        /// <summary>
        /// Stretches the back plane from a 640 by 960 reference aspect. At 768x1024 (aspect 0.75)
        /// the x scale is 0.75 / 0.667 = 1.125. At 1080x1920 (aspect 0.5625) the y scale is 0.667 /
        /// 0.5625, about 1.185.
        /// </summary>
        void SetScreenScale()
        {
            int width = Screen.width;
            int height = Screen.height;
            Debug.Log("width:" + width);
            Debug.Log("height:" + height);

            float sc = (float)width / (float)height;
            if( sc >= (640.0f / 960.0f) ) 
            {
                backPlaneScaleObject.transform.localScale = new Vector3(sc / (640.0f / 960.0f), 1.0f, 1.0f);
            }
            else
            {
                backPlaneScaleObject.transform.localScale = new Vector3(1.0f, (640.0f / 960.0f) / sc, 1.0f); 
            }
        }

        /// <summary>
        /// Uses the orthographic size of the camera that renders this object's layer, or 1 if no
        /// camera is found.
        /// </summary>
        float GetOthroGraphSize()
        {
            Camera cam = NGUITools.FindCameraForLayer(this.gameObject.layer); ;
            if (cam != null)
            {
                return cam.orthographicSize;
            }

            return 1.0f;
        }

        float GetHeightSize()
        {
            return GetOthroGraphSize() * 2.0f;
        }

        /// <summary>
        /// Screen aspect times the full height. With a size of 1 at 1080x1920, this gives 2 ×
        /// 0.5625 = 1.125.
        /// </summary>
        float GetWidthSize()
        {
            return (float)Screen.width / (float)Screen.height * GetOthroGraphSize() * 2.0f;
        }

        /// <summary>
        /// The true flag lets DestroyImmediate remove the back material's texture even when it is
        /// an asset, before the references are cleared.
        /// </summary>
        void OnDestroy()
        {
            DestroyImmediate( backMaterial.mainTexture , true );
            charaATexture = null;
            charaBTexture = null;
            backMaterial = null;
        }
	}
}
