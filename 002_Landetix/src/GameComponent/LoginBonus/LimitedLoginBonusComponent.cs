/*
 * Shows a login bonus dialog with a fixed row of ten prize slots. Initialize fills the slots from
 * the model, sets the title and keeps the dialog inactive until it is opened. Opening starts every
 * slot's animation. Close is ignored until all slot animations have reported completion or a tap
 * has skipped them. Background and title textures come from the cached resource manager.
 */
using System;
using System.Collections;
using TeldaRel;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.LoginBonus;
using UnityEngine;
using PathCommon = Landetix.Library.Resource.Path.Common;

namespace Landetix.GameComponent.LoginBonus
{
	/// <summary>
	/// ログインボーナスダイアログ。回数制限アリ。
	/// </summary>
	public class LimitedLoginBonusComponent : GameDialogBase, ILoginBonusComponent
	{
		/// <summary>
		/// Number of slots the prefab must provide; a model whose MaxCount exceeds this throws.
		/// </summary>
		private const int MaxCounts = 10;
		private LoginBonusModel loginBonusModel;
		[SerializeField] private UITexture titleTexture;
		[SerializeField] private UILabel titleLabel;
		[SerializeField] private LoginBonusItemComponent[] loginBonusItemComponents;
		[SerializeField] private UITexture backgroundTextureWood;
		[SerializeField] private UITexture backgroundTextureGold;

		/// <summary>
		/// Set when every slot animation has ended or on skip. It gates Close and turns off the
		/// collider in Update.
		/// </summary>
		private bool isEndAnimation;

		private void Start()
		{
			LoadAssets();
		}

		private void LoadAssets()
		{
			if (backgroundTextureWood != null)
			{
				var path = PathCommon.PopupBGPath(PathCommon.EPopupBG.Wood);
				backgroundTextureWood.mainTexture =
					Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture>(path);
			}

			if (backgroundTextureGold != null)
			{
				var path = PathCommon.PopupBGPath(PathCommon.EPopupBG.Gold);
				backgroundTextureGold.mainTexture =
					Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture>(path);
			}
		}

		public void Initialize(LoginBonusModel loginBonusModel, System.Action dialogCloseCallback)
		{
			this.loginBonusModel = loginBonusModel;
			titleLabel.text = loginBonusModel.Name;
			InitializeLoginBonusItems();
			this.gameObject.SetActive(false);
			// The close callback is added to OnDialogClosed rather than called here.
			this.OnDialogClosed += dialogCloseCallback;

			string textureName = loginBonusModel.NameForApis;
			this.titleTexture.mainTexture =
				Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture>("Textures/LoginBonus/" +
					textureName + ".png");
		}

		public void Skip()
		{
		}

		public override void Close()
		{
			// Close requests made before the animations end are dropped silently.
			if (!this.isEndAnimation)
			{
				return;
			}
			base.Close();
		}

		public void OnTapWindow()
		{
			SkipAnimation();
		}

		protected override void OnOpen()
		{
			base.OnOpen();
			Debug.Log("OnOpen");
			StartCoroutine(PlayAnimationEnumerator());
		}

		private IEnumerator PlayAnimationEnumerator()
		{
			var countComponents = loginBonusItemComponents.Length;
			var countAnimationEndComponents = 0;
			foreach (var c in loginBonusItemComponents)
			{
				// Each completion callback raises the counter, and the loop polls every frame
				// until the counter reaches the slot count.
				c.PlayAnimation(() => countAnimationEndComponents++);
			}

			while (countAnimationEndComponents < countComponents)
			{
				yield return null;
			}
			this.isEndAnimation = true;
		}

		/// <summary>
		/// Skipping marks the animation as ended immediately, without waiting for the coroutine,
		/// which keeps polling on its own.
		/// </summary>
		private void SkipAnimation()
		{
			Debug.Log("SkipAnimation");
			foreach (var i in loginBonusItemComponents)
			{
				i.SkipAnimation();
			}
			this.isEndAnimation = true;
		}

		void InitializeLoginBonusItems()
		{
			var lbCount = loginBonusModel.MaxCount;
			if (lbCount > MaxCounts)
			{
				throw new ArgumentOutOfRangeException("cant set over:" + MaxCounts);
			}
			if (loginBonusItemComponents.Length < MaxCounts)
			{
				throw new Exception("LoginBonusItemComponent must be assigned " + MaxCounts);
			}

			var prizeModels = loginBonusModel.LoginBonusPirizeModels;
			// Slots at or past MaxCount are marked as not receivable. For example, MaxCount 7
			// fills slots 0 to 6 with prizes and marks slots 7 to 9. prizeModels must hold at
			// least MaxCount entries.
			for (var i = 0; i < MaxCounts; i++)
			{
				if (i >= lbCount)
				{
					loginBonusItemComponents[i].InitializeCantReceive();
				}
				else
				{
					loginBonusItemComponents[i].Initialize(prizeModels[i].GetItem(),
						(uint)prizeModels[i].PrizeCount, prizeModels[i].GetReceivedType(), ItemIcon.ScaleType.Size100);
				}
			}
		}

		private void Update()
		{
			if (this.isEndAnimation)
			{
				// Once animations have ended, the BoxCollider on this object is disabled, so
				// OnTapWindow-style taps stop reaching it.
				this.GetComponent<BoxCollider>().enabled = false;
			}
		}
	}
}
