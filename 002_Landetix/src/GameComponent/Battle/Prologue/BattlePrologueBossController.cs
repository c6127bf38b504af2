/*
 * Plays a boss-battle intro cut-in in two halves: StartSceneOut builds it up (background fade,
 * staggered title, character still, name, flash, order badge, framing patterns) and StartSceneIn
 * fades it away and unloads the "WarField3DSE" sound bank that the first half loaded. Initialize
 * supplies the opponent's name and builds a character material from that opponent's bust-up still.
 * It also sets isInitialized, which stops Start from running its own timed preview loop and makes
 * LoadBank wait for the bank. The camera's clear flags switch between Depth and Color as layers
 * appear and disappear, and firstOrder decides whether the order badge takes part.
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
	public class BattlePrologueBossController : GameBehaviour ,IBattlePrologueController
	{
		[SerializeField]
		private UILabel nameBLabel = null;

		[SerializeField]
		private UITexture charaBTexture = null;
		[SerializeField]
		private GameObject backObject = null;
		[SerializeField]
		private GameObject back2Object = null;
		[SerializeField]
		private GameObject charaObject = null;
		[SerializeField]
		private GameObject titleParentObject = null;
		[SerializeField]
		private List<GameObject> titleObjects = null;
        [SerializeField]
        private GameObject cameraObject = null;
        [SerializeField]
        private GameObject ribbonObject = null;
        [SerializeField]
        private GameObject nameObject = null;
        [SerializeField]
        private GameObject orderObject = null;
        [SerializeField]
        private GameObject orderBloomObject = null;
        [SerializeField]
        private GameObject charaBackObject = null;
        [SerializeField]
        private GameObject wagara1Object = null;
        [SerializeField]
        private GameObject wagara2Object = null;
        [SerializeField]
        private GameObject contentsObject = null;
        [SerializeField]
        private GameObject flashObject = null;

        [SerializeField]
        private GameObject effectOffset = null;

        [SerializeField]
        private string fireEffectPrefabName = null;


        /// <summary>
        /// Gap between starting the fade-in of one title object and the next.
        /// </summary>
        [SerializeField]
        private float deltaTitleTime = 0.15f;
        [SerializeField]
        private float startTitleTime = 0.18f;
        /// <summary>
        /// Delay of the boss start sound, counted from when the title fade-ins begin; the default
        /// is about 0.133 s.
        /// </summary>
        [SerializeField]
        private float delayTitleTime = 0.2f/1.5f;
		[SerializeField]
		private float titleFadingTime = 0.5f;
		[SerializeField]
		private float startBloomTime = 0.1f;
		[SerializeField]
		private float bloomingTime = 0.3f;
		[SerializeField]
		private float backWaitTime = 0.8f;
		/// <summary>
		/// Delay between the character-back fade-out and the fade-out of the other layers in
		/// StartSceneIn.
		/// </summary>
		[SerializeField]
		private float charaBackWaitTime = 0.08f;

        private CharacterModel charaModelB = null;
        /// <summary>
        /// Set only by Initialize. When false, Start runs the self-driven preview and LoadBank does
        /// not wait for the bank to finish loading.
        /// </summary>
        private bool isInitialized = false;
        [SerializeField]
        private bool firstOrder = true;

		/// <summary>
		/// Takes effect only if it runs before Unity calls Start; after that the preview sequence
		/// has already begun. charaA is not read here; only charaB supplies the name and the still.
		/// </summary>
		public void Initialize( IBattleChara charaA , IBattleChara charaB, bool bFirsrOrder=true)
		{
            firstOrder = bFirsrOrder;

			nameObject.GetComponent<NameFadeController>().SetName( charaB.GetName() );

            CharacterFadeController controller = charaObject.GetComponent<CharacterFadeController>();
            Material mat = controller.GetMaterial();
            // The controller's current material is used only as the source of _SecondMaskTex; the
            // character is drawn with the new material built by ReplaceMaterial.
            controller.SetMaterial(ReplaceMaterial(mat, (uint)charaB.GetCharaId()));
            isInitialized = true;
		}

		public void SetCameraObject( GameObject cameraObject )
		{
			this.cameraObject = cameraObject;
		}

		/// <summary>
		/// Without Initialize the prefab plays its whole out/in cycle on its own.
		/// </summary>
		void Start()
		{

            if( isInitialized == false )
            {
                StartCoroutine(StartSceneAll());
            }

		}

        void Awake()
        {
            flashObject.GetComponent<UITexture>().alpha = 0.0f;
        }

		/// <summary>
		/// Runs the animation in a separate coroutine and resumes the caller after a fixed 3 s,
		/// whether or not PlaySceneOut has finished.
		/// </summary>
		public IEnumerator StartSceneOut()
		{
			StartCoroutine(PlaySceneOut());
			yield return new WaitForSeconds( 3.0f );
		}

		IEnumerator PlaySceneOut()
		{
			UIWidget widgetBack = backObject.GetComponent<UIWidget>();
			UISprite spriteRibbon = ribbonObject.GetComponent<UISprite>();
			Animation animBack = backObject.GetComponent<Animation>();
            Animation aninBack2 = back2Object.GetComponent<Animation>();

            Animation animCharaBack   = charaBackObject.GetComponent<Animation>();
            Animation animWagara1     = wagara1Object.GetComponent<Animation>();
            Animation animWagara2     = wagara2Object.GetComponent<Animation>();

            Animation animRibbon     = ribbonObject.GetComponent<Animation>();
            Animation animFlash     = flashObject.GetComponent<Animation>();
            Camera    cameraComponent = cameraObject.GetComponent<Camera>();

			// Everything starts hidden, and the ribbon and flash start at zero alpha, so each
			// layer appears only when its step turns it on.
			charaObject.SetActive( false );
			nameObject.SetActive( false );
			backObject.SetActive( false );
            back2Object.SetActive( false );
            ribbonObject.SetActive( false );
            orderObject.SetActive(false);
            orderBloomObject.SetActive(false);
            charaBackObject.SetActive(false);
            wagara1Object.SetActive(false);
            wagara2Object.SetActive(false);
            flashObject.SetActive(false);

			spriteRibbon.alpha = 0.0f;

            flashObject.GetComponent<UITexture>().alpha = 0.0f;
            // Depth while the background fades in. The flags change to Color once the title has
            // faded and back to Depth after the framing animations end.
            cameraComponent.clearFlags = CameraClearFlags.Depth;

            // Steps LoadBank inside this coroutine one frame per step; a WaitForSeconds yielded
            // inside it would be shortened to a single frame here.
            IEnumerator iter = LoadBank();
            while (iter.MoveNext()) { yield return 0; }

            // The fire effect stays until 0.2 s after the character back and patterns start fading
            // in.
            GameObject goFire = ParticlePrefabManager.AddChild(effectOffset, "Prefabs/Battle/Effects/UIEffect/" + fireEffectPrefabName);

			backObject.SetActive( true );
            back2Object.SetActive( true );

            widgetBack.alpha = 0.0f;

            animBack.Play( "Fadein" );
            aninBack2.Play( "Fadein2" );

            yield return new WaitForSeconds( startTitleTime );

            // Started in parallel, so the sound lines up with the title fade-ins without holding
            // up the loop.
            StartCoroutine(PlaySE("WarField3DSE", "BossBattleStart", delayTitleTime));

			// Each title object starts fading deltaTitleTime after the previous one; with three
			// objects at 0.15 s, the loop takes 0.45 s before the titleFadingTime wait.
			foreach( GameObject go in titleObjects )
			{
				FadeHelpController fadeHelpController = go.GetComponent<FadeHelpController>();

				StartCoroutine( fadeHelpController.Fadein() );
				yield return new WaitForSeconds( deltaTitleTime );
			}

            yield return new WaitForSeconds( titleFadingTime );
            cameraComponent.clearFlags = CameraClearFlags.Color;

            if (firstOrder)
            {
                orderObject.SetActive(true);
                orderObject.GetComponent<Animation>().Play("Fadein");
            }

			charaObject.SetActive( true );
            nameObject.SetActive( true );
            ribbonObject.SetActive( true );

            StartCoroutine( charaObject.GetComponent<CharacterFadeController>().Fadein() );
            animRibbon.Play("Fadein");

            StartCoroutine( nameObject.GetComponent<NameFadeController>().Fadein() );

            yield return new WaitForSeconds( startBloomTime );

            flashObject.SetActive( true );
            animFlash.Play( "Bloom" );

            yield return new WaitForSeconds( bloomingTime );

            // The order object is switched on again together with its bloom layer and plays its
            // Bloom clip. This runs only when firstOrder is true.
            if (firstOrder)
            {
                orderBloomObject.SetActive(true);
                orderObject.SetActive(true);
                orderObject.GetComponent<Animation>().Play("Bloom");
            }

            yield return new WaitForSeconds( backWaitTime );

            charaBackObject.SetActive(true);
            wagara1Object.SetActive(true);
            wagara2Object.SetActive(true);

            animCharaBack.Play( "Fadein" );
            animWagara1.Play( "Fadein" );
            animWagara2.Play( "Fadein" );

            yield return new WaitForSeconds( 0.2f );

            GameObject.Destroy(goFire);

            // The background is hidden only after all three framing animations have stopped, so it
            // stays behind them while they fade in.
            while ( animCharaBack.isPlaying || animWagara1.isPlaying || animWagara2.isPlaying )
            {
                yield return 0;
            }

            backObject.SetActive(false);

            cameraComponent.clearFlags = CameraClearFlags.Depth;

			yield return new WaitForSeconds( 0.1f );
			yield return 0;
		}

		/// <summary>
		/// Reverses the intro. The character back fades first, and the patterns, contents, title
		/// and order badge follow after charaBackWaitTime.
		/// </summary>
		public IEnumerator StartSceneIn()
		{
            Animation animWagara1 = wagara1Object.GetComponent<Animation>();
            Animation animWagara2 = wagara2Object.GetComponent<Animation>();
            Animation animCharaBack = charaBackObject.GetComponent<Animation>();
            Animation animContents = contentsObject.GetComponent<Animation>();
            Animation titleParentAnim = titleParentObject.GetComponent<Animation>();
            Camera    cameraComponent = cameraObject.GetComponent<Camera>();

            backObject.SetActive( false );
            back2Object.SetActive( false );

            cameraComponent.clearFlags = CameraClearFlags.Depth;

			animCharaBack.Play( "Fadeout" );

            yield return new WaitForSeconds( charaBackWaitTime );

            animWagara1.Play( "Fadeout" );
            animWagara2.Play( "Fadeout" );
            animContents.Play( "Fadeout" );
            titleParentAnim.Play("Fadeout");
            if (firstOrder)
            {
                orderObject.GetComponent<Animation>().Play("Fadeout");
            }

            // Only the two patterns and the contents are awaited; the character-back, title and
            // order fade-outs may still be running when the bank is unloaded.
            while ( animWagara1.isPlaying || animWagara2.isPlaying || animContents.isPlaying )
            {
                yield return 0;
            }

            IEnumerator iter = UnloadBank();
            while (iter.MoveNext()) { yield return 0; }

			yield return new WaitForSeconds( 0.1f );
			yield return 0;
		}

		public void SetBackTexture( Texture tex )
		{
			//not use
		}

        /// <summary>
        /// Preview used when nothing called Initialize: a 1 s pause, then the out half, another 1 s
        /// pause, the in half, and a final 1 s pause.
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
			DeALAudio.Instance.LoadBank("WarField3DSE");
			if( isInitialized )
			{
				while(DeALAudio.Instance.IsBankLoaded("WarField3DSE") == false)
				{
					yield return 0;
				}
			}

			yield return 0;
		}
		
		IEnumerator UnloadBank()
		{
			DeALAudio.Instance.UnloadBank("WarField3DSE");
			
			
			yield return 0;
		}

		/// <summary>
		/// Waits delayTime, then plays eventName from bankName, which needs that bank to be loaded
		/// by then.
		/// </summary>
		IEnumerator PlaySE( string bankName , string eventName, float delayTime )
		{
            yield return new WaitForSeconds(delayTime);
			DeALAudio.Instance.Play( bankName , eventName );
            yield return 0;
		}

		/// <summary>
		/// Builds a new material on the named shader and gives it charaID's bust-up still and mask,
		/// clamped so the edges do not repeat. _SecondMaskTex is copied from mat when mat is not
		/// null.
		/// </summary>
		Material ReplaceMaterial( Material mat , uint charaID )
		{
			Material material = new Material( Shader.Find("Landetix/CharacterDetail/2MaskedColoredFaded") );
			if( material != null )
			{
                uint id =  charaID;
				string texStillPath = ResourcePath.Character.BustUpStill(id);
				Texture2D texStill = CachedResourceManager.Instance.ResourceCache.GetResource<Texture2D>(texStillPath);
				string texStillMaskPath = ResourcePath.Character.BustUpStillMask(id);
				Texture2D texStillMask = CachedResourceManager.Instance.ResourceCache.GetResource<Texture2D>(texStillMaskPath);

				// Both textures must be present. If either is missing, the material is returned
				// with no character textures and the still's path is logged.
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
		/// Drops the texture reference when the object is destroyed.
		/// </summary>
		void OnDestroy()
		{
			charaBTexture = null;
		}
	}
}
