/*
 * Shows a footer HUD button for the advent campaign whose open window contains the current time,
 * but only after two tutorials are cleared. Initialize and Setup both run SetTexture, which shows
 * the icon and its collider, swaps the icon material when the campaign changes and updates the
 * badge, or otherwise hides the whole object. LoadEffect attaches a particle child only while the
 * icon is shown. SlideIn and SlideOut play the named clip and flip isSlideIn only once it
 * finishes. Tapping hides the footer first and then switches to the advent calendar scene.
 */
using System.Collections;
using TeldaRel;
using TeldaRel.Transaction;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Tutorial;
using Landetix.Model.AdventCalendar;
using UnityEngine;

namespace Landetix.GameComponent.Hud
{
	public class FooterAdventCalendarButton : GameBehaviour
	{
		public void Initialize()
		{
			// The button counts as already slid in, so a SlideIn before any SlideOut does nothing.
			isSlideIn = true;

			SetTexture();
			LoadEffect();
		}

		private void SetTexture()
		{
			uint campaignID = GetOpeningAdventCampaignID();

			UITexture uiTexture = texture;
			BoxCollider col = texture.GetComponent<BoxCollider>();

			bool isTutorialClear = IsTutorialClear();

			if (isTutorialClear && campaignID != 0)
			{
				uiTexture.enabled = true;
				col.enabled = true;

				// campaignIDCache starts at 0 and this branch needs a non-zero id, so the first
				// visible pass always builds a material.
				if (campaignIDCache != campaignID)
				{
					uiTexture.material = ReplaceMaterial(uiTexture.material, campaignID);
					campaignIDCache = campaignID;
				}

				badge.gameObject.SetActive(true);

				int badgeCount = GetBadgeNumber();

				// badgeCountCache starts at -1, which GetBadgeNumber never returns because it
				// clamps at 0, so the first pass always sets the badge.
				if (badgeCountCache != badgeCount)
				{
					badge.SetValue(badgeCount);
					badgeCountCache = badgeCount;
				}

				texture.gameObject.transform.localPosition = Vector3.zero;
			}
			else
			{
				uiTexture.enabled = false;
				col.enabled = false;

				badge.gameObject.SetActive(false);

				// Show reactivates the object only while the texture is enabled, so it stays
				// hidden until a later Setup finds an open campaign.
				Hide();
			}
		}

		private void LoadEffect()
		{
			// The effect is created once and reused; later calls only toggle it to match the
			// texture.
			if (texture.enabled && effectObject == null)
			{
				GameObject prefab = Landetix.GameComponent.Common.Particle.ParticlePrefabManager.LoadPrefab("Prefabs/V13.0/fx_One_Anni_Twinkle01");
				effectObject = NGUITools.AddChild(texture.gameObject, prefab);
			}

			if (effectObject != null)
			{
				effectObject.SetActive(texture.enabled);
			}
		}

		private uint GetOpeningAdventCampaignID()
		{
			long now = DateUtil.UnixTimeAsSecs();

			var master = HeapManager.Get(typeof(Landetix.Dao.MasterData.AdventCampaignMaster).ToString()) as Landetix.Dao.MasterData.AdventCampaignMaster;
			// Both bounds are inclusive: with OpenedAt 100 and ClosedAt 200, now = 200 still
			// matches. If windows overlap, the first matching entry wins.
			var entry = master.GetFirstMatchedEntry<Landetix.Dao.MasterData.AdventCampaignMasterEntry>(e => e.OpenedAt <= now && now <= e.ClosedAt);

			return entry != null ? entry.ID : 0;
		}

		public void Show()
		{
			if (texture.enabled)
			{
				gameObject.SetActive(true);
			}
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		public void Setup()
		{
			SetTexture();
		}

		public void SlideIn()
		{
			if (gameObject.activeInHierarchy && !isSlideIn)
			{
				StartCoroutine(SlideAnimation("SlideIn", () =>
				{
					isSlideIn = true;
				}));
			}
		}

		public void SlideOut()
		{
			if (gameObject.activeInHierarchy && isSlideIn)
			{
				StartCoroutine(SlideAnimation("SlideOut", () =>
				{
					isSlideIn = false;
				}));
			}
		}

		private IEnumerator SlideAnimation(string animName, System.Action action)
		{
			var anim = slideAnimation;

			anim.Play(animName);

			// Polls once per frame, so the callback and the isSlideIn change happen only after the
			// clip stops.
			while (anim.isPlaying)
			{
				yield return null;
			}

			if (action != null)
			{
				action();
			}

			yield break;
		}

		public void OnTapAdventCalendarButton()
		{
			HudManager.Footer.Hide(() =>
			{
				// The scene switch runs inside the footer's hide callback, after the footer has
				// hidden.
				SceneSwitcher.SwitchScene(Landetix.GameComponent.Common.Scenes.AdventCalendar, null, string.Empty);
			}, false);
		}

		//バッジに表示する数を返す
		private int GetBadgeNumber()
		{
			//現在開催中の降臨キャンペーンのModelを生成
			AdventCampaignModel model = new AdventCalendarModelBuilder().BuildOpeningAdventCampaign();

			// With 10 openable events and 7 opened the badge shows 3; if opened exceeds openable
			// the result clamps to 0.
			if (model != null)
			{
				//開けた数
				int openedCount = model.OpenedEventCount;

				//総数
				int totalNum = model.EnableOpenEventCount;

				//「開催期間の総数」から「開封済みの数」を差し引いた値になるバッジを表示したい
				return Mathf.Max(0, totalNum - openedCount);
			}

			return 0;
		}

		private bool IsTutorialClear()
		{
			// Both tutorials must be cleared before the button can appear.
			return Singleton<TutorialDirector>.Instance.IsCleared(Landetix.GameComponent.Tutorial.TutorialID.City)
				&& Singleton<TutorialDirector>.Instance.IsCleared(Landetix.GameComponent.Tutorial.TutorialID.ReturnToWorldMapFromWarField);
		}

		private Material ReplaceMaterial(Material mat, uint campaignID)
		{
			// Works on a copy so that the material passed in is left unchanged.
			var newMat = new Material(mat);

			if (newMat != null)
			{
				string newTexPath = Library.Resource.Path.AdventCalendar.HudIconTexturePath(campaignID);
				var newTex = Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D>(newTexPath);

				string maskTexPath = Library.Resource.Path.AdventCalendar.HudIconMaskTexturePath(campaignID);
				var maskTex = Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D>(maskTexPath);

				// If either texture is missing, the copy keeps its old textures, and SetTexture
				// still caches the campaign id, so this campaign is not retried.
				if (newTex != null && maskTex != null)
				{
					newTex.wrapMode = TextureWrapMode.Clamp;
					maskTex.wrapMode = TextureWrapMode.Clamp;

					newMat.SetTexture("_MainTex", newTex);
					newMat.SetTexture("_MaskTex", maskTex);
				}
				else
				{
					Debug.LogError("failed to load assetbundle textue : " + newTexPath);
				}
			}

			return newMat;
		}

		private const string TouchGuardKey = "FooterAdventCalendarButton.Guard";

		[SerializeField]
		private Badge badge;

		[SerializeField]
		private UITexture texture;

		private int badgeCountCache = -1;

		private bool isSlideIn = true;

		[SerializeField]
		private Animation slideAnimation;

		[SerializeField]
		private FooterLeftItemsController leftItemsController;

		private uint campaignIDCache;
		private GameObject effectObject;
		private static System.Action guy;
	}
}
