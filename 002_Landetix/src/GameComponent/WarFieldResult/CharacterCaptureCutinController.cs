/*
 * Plays the cut-in shown when a character is captured; the same file also holds a full-screen
 * fade-out panel that raises an event when it finishes. Initialize fills the cut-in with the
 * character's name, rarity and bust-up material. StartAnimation then fades in the background, the
 * title and name, and then the character and rarity stars. Finally it fades the background out and
 * destroys its own object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.WarField.Controller;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.Tutorial;
using Landetix.GameComponent.Hud;
using Landetix.Library;
using Landetix.Library.Resource;
using Landetix.Model;
using Landetix.Model.Character;
using Landetix.Model.Friend;
using Landetix.Model.WarField.Loot;
using Landetix.Model.WarFieldResult;
using UnityEngine;
using TeldaRel;
using TeldaRel.Transaction;
using TeldaRel.Scene;

namespace Landetix.GameComponent.WarFieldResult
{
	public class CharacterCaptureCutinController : GameBehaviour
	{
		#region Serializable

		[SerializeField]
		private GameObject backObject;
		[SerializeField]
		private GameObject characterObject;
		[SerializeField]
		private GameObject titleObject;
		[SerializeField]
		private GameObject nameObject;
		[SerializeField]
		private UILabel nameLabel;
		[SerializeField]
		private GameObject rarityOffset;
		[SerializeField]
		private GameObject rarityPrefab;
		/// <summary>
		/// Seconds between starting the character fade-in and starting the background fade-out.
		/// </summary>
		[SerializeField]
		private float waitTime = 0.1f;

		private CharacterModel characterModel;

		/// <summary>
		/// Star count; Initialize overwrites it from the model, so the serialized value applies
		/// only when there is no model.
		/// </summary>
		[SerializeField]
		private int rarity = 7;

		#endregion
		
		public void Initialize(CharacterModel characterModel)
		{
			this.characterModel = characterModel;
			this.SetInit();
		}

		private void Start()
		{
		}

		public void StartAnimation()
		{
			StartCoroutine( this.StartAnimationIter() );
		}

		private void SetInit()
		{
			// A null model leaves the label, rarity and material as set in the scene.
			if(this.characterModel != null)
			{
				UILabel nameLabel = this.nameLabel;
				nameLabel.text = this.characterModel.Name;
				this.rarity = (int)this.characterModel.Rarity;

				UITexture uiTex = this.characterObject.GetComponent<UITexture>();
				uiTex.material = ReplaceMaterial(uiTex.material, this.characterModel.CharacterID);
			}
		}

		private IEnumerator StartAnimationIter()
		{
			Animation backAnim = this.backObject.GetComponent<Animation>();
			Animation titleAnim = this.titleObject.GetComponent<Animation>();
			Animation charaAnim = this.characterObject.GetComponent<Animation>();
			Animation nameAnim = this.nameObject.GetComponent<Animation>();

			// All four parts start fully transparent so nothing shows before the first Fadein.
			this.characterObject.GetComponent<UITexture>().alpha = 0.0f;
			this.backObject.GetComponent<UIWidget>().alpha = 0.0f;
			this.titleObject.GetComponent<UISprite>().alpha = 0.0f;
			this.nameObject.GetComponent<UILabel>().alpha = 0.0f;

			yield return new WaitForSeconds(0.1f);

			//キャラ獲得SE
			Singleton<DeALAudio>.Instance.Play("CommonEffortSE", "GetCapturedCharacter", null);

			backAnim.Play("Fadein");
			// Each wait polls isPlaying once per frame, so the steps run strictly one after
			// another.
			while(backAnim.isPlaying)
			{
				yield return null;
			}

			titleAnim.Play("Fadein");
			nameAnim.Play("Fadein");
			while(titleAnim.isPlaying)
			{
				yield return null;
			}
			charaAnim.Play("Fadein");
			// Stars run in their own coroutine, so the fade-out timing below does not wait for
			// them.
			StartCoroutine( this.RarityAnimation() );

			yield return new WaitForSeconds(this.waitTime);

			backAnim.Play("Fadeout");
			while(backAnim.isPlaying)
			{
				yield return null;
			}
			while(charaAnim.isPlaying)
			{
				yield return null;
			}

			// Destroying the object also stops the coroutines running on it, including any
			// unfinished star animation.
			GameObject.Destroy(this.gameObject);

			yield return null;
		}

		private IEnumerator RarityAnimation()
		{
			const float width = 72.0f;
			// Centres the stars on the offset object; e.g. rarity 3 gives -72, so the stars sit at
			// -72, 0 and 72.
			var x_offset = (-width) * (this.rarity - 1) / 2.0f;

			for(int i = 0; i < this.rarity;i++)
			{
				var go = NGUITools.AddChild(this.rarityOffset, this.rarityPrefab);
				go.transform.localPosition = new Vector3(x_offset + i * width, 0.0f, 0.0f);
				go.GetComponent<Animation>().Play("Fadein");
				yield return new WaitForSeconds(0.1f);
			}

			yield return null;
		}
		
		private Material ReplaceMaterial( Material mat, uint charaID )
		{
			// Builds a fresh material on each call; if either bust-up texture is missing from the
			// cache, the error is logged and the material is returned without them.
			Material result = new Material( Shader.Find( "Landetix/CharacterDetail/2MaskedColoredFaded" ) );
			if( result != null )
			{
				uint charaId = charaID;
				string texturePath = Landetix.Library.Resource.Path.Character.BustUpStill( charaId );
				Texture2D bustupTex = Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D>( texturePath ); 
				string maskPath = Landetix.Library.Resource.Path.Character.BustUpStillMask( charaId );
				Texture2D bustupMaskTex = Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D>( maskPath );
				if( bustupTex != null && bustupMaskTex != null )
				{
					result.SetTexture( "_MainTex", bustupTex );
					result.SetTexture( "_MaskTex", bustupMaskTex );
					
					if (mat != null) {
						// Only the second mask comes from the existing material, so a null
						// material leaves it unset.
						result.SetTexture( "_SecondMaskTex", mat.GetTexture("_SecondMaskTex"));
					}
				}
				else
				{
					Debug.LogError( "failed to load assetbundle textue : " + texturePath );
				}
			}

			return result;
		}
	}

	/// <summary>
	/// Fades a panel out once and then raises EndAnimation.
	/// </summary>
	public class FadeoutController : GameBehaviour
	{
		#region Serializable

		[SerializeField]
		private GameObject panelObject;

		/// <summary>
		/// The empty default delegate lets OnNextPhase raise the event when there are no
		/// subscribers.
		/// </summary>
		public event Action EndAnimation = delegate { };

		#endregion
		
		private void Start()
		{
		}
		
		public void Initialize( WarFieldResultModel warFieldResultModel )
		{
			this.SetInit();
		}

		private void SetInit()
		{
			// The panel stays hidden and transparent until StartAnimation shows it at full alpha.
			this.panelObject.GetComponent<UISprite>().alpha = 0.0f;
			this.panelObject.SetActive( false );
		}

		public void StartAnimation()
		{
			this.StartCoroutine( this.StartAnimationIter() );
		}

		private IEnumerator StartAnimationIter()
		{
			this.panelObject.SetActive( true );

			this.panelObject.GetComponent<UISprite>().alpha = 1.0f;

			Animation anim = this.panelObject.GetComponent<Animation>();
			anim.Play("Fadeout");
			while(anim.isPlaying)
			{
				yield return null;
			}

			this.OnNextPhase();

			yield return null;
		}

		public void OnNextPhase()
		{
			Debug.Log("OnNextPhase@Fadeout");
			this.EndAnimation();
		}
	}
}
