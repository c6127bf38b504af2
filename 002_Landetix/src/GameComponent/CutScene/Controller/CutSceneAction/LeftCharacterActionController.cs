/*
 * Drives the left character bust-up in a cut scene. Initialize stretches the widget over its
 * parent and caches the child Animation, the sprite and the mask texture. SetupAction stores the
 * action and swaps the bust-up image when its resource number changes, and Play runs the clip
 * named by the action. Skip only raises a flag, which the running Play checks once a frame before
 * switching to the matching skip clip. The calls must come in the order Initialize, SetupAction,
 * Play, because each one uses fields set by the one before.
 */
using UnityEngine;
using System.Collections.Generic;
using Landetix.Model.CutScene;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.NPCWarField.Helper;
using Landetix.GameComponent.WarField.Helper;

namespace Landetix.GameComponent.CutScene.Controller.CutSceneAction
{
	public class LeftCharacterActionController : GameBehaviour,ICutSceneActionController
	{
		#region Member Fields
		
		private ICutSceneAction cutSceneAction;
		private Animation anim;
		private bool isSkipping = false;
		private UI2DSprite characterTexture;
		private CharacterSpriteHelper characterSpriteHelper;
		private Texture2D bustUpMaskTexture;
		/// <summary>
		/// Resource number of the bust-up now shown, with 0 meaning none loaded yet; SetupAction
		/// compares against it to avoid reloading the same image.
		/// </summary>
		private uint resourceID = 0;
		
		#endregion
		
		
		#region Properties
		
		public bool IsPlaying { get; private set; }
		
		#endregion
		
		
		#region Mono
		
		#endregion
		
		
		#region ICutSceneController implemtation
		
		public void Initialize()
		{
			var widget = GetComponent<UIWidget>();
			widget.SetAnchor(transform.parent);
			// Relative values of 0 or 1 with zero offsets pin each edge to the matching edge of
			// the parent, so the widget fills it.
			widget.leftAnchor.Set(0f, 0f);
			widget.rightAnchor.Set(1f, 0f);
			widget.bottomAnchor.Set(0f, 0f);
			widget.topAnchor.Set(1f, 0f);
			
			anim = GetComponentInChildren<Animation>();
			characterTexture = GetComponentInChildren<UI2DSprite>();
			characterSpriteHelper = new CharacterSpriteHelper(CachedResourceManager.Instance.ResourceCache);
			bustUpMaskTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture2D>("Textures/CutScene/CharacterMask.png");
		}
		
		public void SetupAction(ICutSceneAction cutSceneAction)
		{
			this.cutSceneAction = cutSceneAction;
			IsPlaying = false;
			isSkipping = false;
			
			// バストアップ更新
			uint resourceID = 0;
			// Setting is read after PartSetting, so it wins: PartSetting Resource 12 with Setting
			// Resource 34 loads 34. A value of 0, or no key at all, keeps the current image.
			// uint.Parse throws on text that is not a non-negative whole number.
			var partSettings = cutSceneAction.PartSetting;
			if( partSettings != null && partSettings.ContainsKey("Resource") )
			{
				resourceID = uint.Parse( partSettings["Resource"].ToString() );
			}
			var settings = cutSceneAction.Setting;
			if( settings != null && settings.ContainsKey("Resource") )
			{
				resourceID = uint.Parse( settings["Resource"].ToString() );
			}
			if( resourceID > 0 && resourceID != this.resourceID )
			{
				this.resourceID = resourceID;
				characterSpriteHelper.LoadBustUpWithMask(characterTexture, resourceID, bustUpMaskTexture);
			}
		}
		
		public System.Collections.IEnumerator Play()
		{
			IsPlaying = true;
			
			anim.Play(cutSceneAction.Action);
			// Leaves the loop when the clip ends on its own or once Skip has set the flag.
			while( anim.isPlaying && !isSkipping )
			{
				yield return null;
			}
			// Only a clip that is still running needs a skip clip; an action with no matching case
			// is just stopped.
			if( isSkipping && anim.isPlaying )
			{
				anim.Stop(cutSceneAction.Action);				
				string skipAnimName = null;
				switch (cutSceneAction.Action)
				{
					case "LeftCharacter@Show":
						skipAnimName = "LeftCharacter@SkipShow";
						break;
					case "LeftCharacter@Hide":
						skipAnimName = "LeftCharacter@SkipHide";
						break;
				}
				if (skipAnimName != null)
				{
					anim.Play(skipAnimName);
					while (anim.IsPlaying(skipAnimName))
					{
						yield return null;
					}
				}
			}
			// Clearing the flag here stops a late Skip from carrying over into the next action.
			isSkipping = false;
			IsPlaying = false;
		}
		
		public System.Collections.IEnumerator Skip()
		{
			isSkipping = true;
			yield break;
		}
		
		#endregion
		
		
		#region Private Methods
		
		#endregion
	}
}
