/*
 * Builds a friend's character icon: Initialize shows rarity stars, a masked thumbnail and an
 * attribute mark, then fills the detail label with either fixed level text or a switching list of
 * level and luck texts. In switching mode the icon subscribes to a TimeLine's Suspended and
 * Resumed events to stop and restart the label. When resyncing, it pulls timing from a
 * caller-supplied delegate. OnDestroy removes those subscriptions. ShowCharacterDetail opens
 * either a profile or a character detail view above the icon's panel while touch input is guarded.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using Landetix.GameComponent;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Battle;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Animation;

namespace Landetix.GameComponent.Friend
{
	public class FriendCharacterIcon : GameBehaviour
	{
		[SerializeField] UI2DSprite characterSprite = null;
		[SerializeField] UISprite attributeSprite = null;
		[SerializeField] List<UISprite> rarityStarSprites = null;
		[SerializeField] UILabel detailLabel = null;
		/// <summary>
		/// Supplies timing info when the switching label is resynced; while it is null,
		/// SyncDetailLabelTiming does nothing.
		/// </summary>
		System.Func<SwitchingTimingInfo> detailLabelTimer = null;
		/// <summary>
		/// Kept after subscribing so its handlers can be removed on reinitialization or in
		/// OnDestroy.
		/// </summary>
		TimeLine timeLine = null;
		/// <summary>
		/// Reused list that SetSwichingLabelTextList refills and switchLabelInitializer assigns to
		/// switchingDetailLabel.Texts.
		/// </summary>
		IList<SwitchingText> switchingDetailText = new List<SwitchingText>();
		[SerializeField] UISwitchingLabel switchingDetailLabel = null;
		[SerializeField] GameObject characterDetailPrefab = null;
		[SerializeField] GameObject profileTopPrefab = null;

		Landetix.Model.Friend.FriendCharacterModel friendCharacterModel = null;

		bool showSendFriendRequestButtonOnProfile;

		public void Initialize(
			Landetix.Library.Resource.IResourceCache resourceCache,
			Landetix.Model.Friend.FriendCharacterModel friendCharacterModel,
			bool showSendFriendRequestButtonOnProfile = true,
			bool useSwitchingLabel = false,
			TimeLine timeLine = null,
			Func<SwitchingTimingInfo> detailLabelTimer = null)
		{
			this.friendCharacterModel = friendCharacterModel;
			this.showSendFriendRequestButtonOnProfile = showSendFriendRequestButtonOnProfile;

			SetupRarity(this.friendCharacterModel.Rarity);
			LoadThumbnail(resourceCache, this.friendCharacterModel.CharacterID);
			attributeSprite.spriteName = string.Format("AttributeMark{0}", this.friendCharacterModel.AttributeID);

			// Checks the label the chosen mode needs. On failure the icon keeps its rarity,
			// thumbnail and attribute mark but gets no text and no timeline hookup.
			if (useSwitchingLabel)
			{
				if (switchingDetailLabel == null)
				{
					Debug.LogError("switchingDetailLabel do not have DetailLabel(GameObject)");
					return;
				}
			}
			else if (detailLabel == null)
			{
				Debug.LogError("detailLabel do not have DetailLabel(GameObject).");
				return;
			}

			if (useSwitchingLabel)
			{
				SetSwichingLabelTextList();
				// StartCoroutine runs the initializer body at once up to its yield break, so the
				// timeline is wired before Initialize returns.
				StartCoroutine(switchLabelInitializer(timeLine, detailLabelTimer));
			}
			else
			{
				SetDetailLabelText();
			}

		}

		void SetDetailLabelText()
		{
			detailLabel.text = string.Format(TeldaRel.Localize.Text.Get("friend.level_prefix") + "{0}", friendCharacterModel.CharacterLevel.ToString());
			detailLabel.color = Color.white;
		}

		void SetupRarity(uint rarity)
		{
			// With five star sprites and rarity 3, indices 0 to 2 are enabled and 3 to 4 disabled;
			// a rarity above the sprite count enables every star.
			for (int i = 0; i < rarityStarSprites.Count; ++i)
			{
				rarityStarSprites[i].enabled = i < rarity;
			}
		}

		void LoadThumbnail(Landetix.Library.Resource.IResourceCache resourceCache, uint characterID)
		{
			// A fresh material per call carries the thumbnail and its mask for the sprite's
			// shader. A missing texture only logs a warning and leaves that slot unset, and the
			// material is still assigned.
			var material = new Material(characterSprite.shader);

			var thumbnailPath = Landetix.Library.Resource.Path.Character.Thumbnail(characterID);
			var thumbnail = resourceCache.GetResource<Texture2D>(thumbnailPath);

			if (thumbnail == null)
			{
				Debug.LogWarning("No texture loaded: " + thumbnailPath);
			}
			else
			{
				var rect = new Rect(0.0f, 0.0f, thumbnail.width, thumbnail.height);
				// The sprite covers the whole texture, is pivoted at its centre and uses 100
				// pixels per unit.
				Sprite background = Sprite.Create(thumbnail, rect, new Vector2(0.5f, 0.5f), 100.0f);
				characterSprite.sprite2D = background;
				material.SetTexture("_MainTex", thumbnail);
			}

			var maskPath = Landetix.Library.Resource.Path.Character.ThumbnailMask(characterID);
			var mask = resourceCache.GetResource<Texture2D>(maskPath);
			if (mask == null)
			{
				Debug.LogWarning("No texture loaded: " + maskPath);
			}
			else
			{
				material.SetTexture("_MaskTex", mask);
			}

			characterSprite.material = material;
		}

		public void ShowCharacterDetail()
		{
			// Ignores the tap while the touch guard is held.
			if (Landetix.GameComponent.Common.TouchGuardManager.IsNGUIGuarded) {
				return;
			}
			
			StartCoroutine(ShowCharacterDetailRoutine());
		}

		IEnumerator ShowCharacterDetailRoutine()
		{
			// Held while the view is built; the same key is released at the end of the routine.
			Landetix.GameComponent.Common.TouchGuardManager.Guard("FriendCharacterIcon.ShowCharacterDetail");

			var parent = Landetix.GameComponent.Common.UI.UIMisc.GetVisibleUITransform();

			if (profileTopPrefab != null)
			{
				var detailGO = NGUITools.AddChild(parent.gameObject, profileTopPrefab);
				NGUITools.SetLayer(detailGO, parent.gameObject.layer);
				
				var controller = detailGO.GetComponent<Landetix.GameComponent.Profile.ProfileController>();
				// Destroys the profile instance when the controller reports it closed.
				controller.OnClosed = () => 
				{
					Destroy(detailGO);
				};
				
				// The flag ends up 1 when IsOwnerFriend is true and 2 when it is false.
				uint flag = friendCharacterModel.IsOwnerFriend ? 1u : 0u;
				if (!friendCharacterModel.IsOwnerFriend) {
					flag |= 2u;
				}
				controller.Initialize(friendCharacterModel, flag);

				var currentPanel = UIMisc.GetParentPanel(gameObject, false);
				// Ten above the icon's own panel depth, so the opened view draws over it.
				controller.SetPanelDepth(currentPanel.depth + 10);

				// Waits one frame between Initialize and Open.
				yield return null;

				controller.Open();
			}
			else
			{
				var detailGO = NGUITools.AddChild(parent.gameObject, characterDetailPrefab);
				var detailController = detailGO.GetComponent<Landetix.GameComponent.CharacterDetail.CharacterDetailController>();

				uint flag = 0;
				detailController.Initialize(friendCharacterModel, flag);

				var currentPanel = UIMisc.GetParentPanel(gameObject, false);
				detailController.SetPanelDepth(currentPanel.depth + 10);
			}

			Landetix.GameComponent.Common.TouchGuardManager.Unguard("FriendCharacterIcon.ShowCharacterDetail");
		}

		IEnumerator switchLabelInitializer(TimeLine timeLine = null, Func<SwitchingTimingInfo> detailLabelTimer = null)
		{

			// Drops handlers from any earlier timeline so reinitializing does not leave duplicate
			// subscriptions.
			if (this.timeLine != null)
			{
				this.timeLine.Suspended -= SuspendedAnimation;
				this.timeLine.Resumed -= ResumedAnimation;
			}

			switchingDetailLabel.Texts = switchingDetailText;

			this.timeLine = timeLine;
			this.detailLabelTimer = detailLabelTimer;

			if (this.timeLine != null)
			{
				this.timeLine.Suspended += SuspendedAnimation;
				this.timeLine.Resumed += ResumedAnimation;

				// Suspended will not fire for a pause already in effect, so the label is stopped
				// now.
				if (this.timeLine.IsSuspended)
				{
					SuspendedAnimation();
				}
			}

			yield break;
		}

		void SetDetailLabelTiming(SwitchingTimingInfo timingInfo)
		{
			switchingDetailLabel.SetTimingInfo(timingInfo);
		}

		/// <summary>
		/// Changes the timing of animation to the current timeline.
		/// This should be called when the UI move to the position
		/// changes(e.g. facebook-login/logout)
		///  </summary>
		public void SyncDetailLabelTiming()
		{
			if (detailLabelTimer != null)
			{
				// Normally, timing information could be obtained immediately after
				// login/logout, But sometimes does not fit in one frame. Because
				// of that, this code waits for a frame.
				StartCoroutine(DetailLabelSynchronizer());
			}
		}

		void SuspendedAnimation() {
			switchingDetailLabel.Stopped = true;
		}

		void ResumedAnimation()
		{
			switchingDetailLabel.Stopped = false;
			// Resuming also realigns the label with the current timing when a timer delegate is
			// set.
			SyncDetailLabelTiming();
		}

		/// <summary>
		/// Reads detailLabelTimer at end of frame and passes its result to the label.
		/// </summary>
		IEnumerator DetailLabelSynchronizer()
		{
			yield return new WaitForEndOfFrame();
			this.SetDetailLabelTiming(detailLabelTimer());
		}

		void OnDestroy()
		{
			// Unsubscribes so the timeline does not call into a destroyed icon.
			if (timeLine != null)
			{
				timeLine.Suspended -= SuspendedAnimation;
				timeLine.Resumed -= ResumedAnimation;
			}
		}

		void SetSwichingLabelTextList()
		{
			// Cleared first so repeated setup does not add the entries twice; the list holds the
			// level text, then the luck text.
			switchingDetailText.Clear();

			switchingDetailText.Add(new SwitchingText()
			{
				Text = string.Format("Lv.{0}", friendCharacterModel.CharacterLevel.ToString()),
				Color = Color.white
			});
			switchingDetailText.Add(new SwitchingText()
			{
				Text = string.Format(TeldaRel.Localize.Text.Get("luck") + "{0}", friendCharacterModel.Luck),
				Color = Color.white
			});

			// Restarts the label's animation for the new texts.
			switchingDetailLabel.ResetAnimation();
		}
	}
}
