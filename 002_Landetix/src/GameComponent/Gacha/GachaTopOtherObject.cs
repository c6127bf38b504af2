/*
 * Lays out and handles the button row on the gacha top screen, using the same four-state machine
 * as the header. Entering In reloads the product label and item set names for Normal products,
 * places the buttons for the current product type and currency, then springs and fades in; the
 * fade's end moves to Wait. Switch fades out and goes straight back to In, and Out fades out and
 * sets isClosed. The click handlers do nothing outside Wait. Most open a dialog under this
 * object's parent and show the controller's filter until it closes. Initialize(Transform) must run
 * first, because it caches gachaModel, which layout and the handlers use.
 */
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.Localize;
using TeldaRel.Scene;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Library;
using Landetix.Model;
using Landetix.Model.Gacha;
using UnityEngine;

namespace Landetix.GameComponent.Gacha
{
	public class GachaTopOtherObject : GachaStateMachineObjectBase<GachaTopOtherObject, GachaTopOtherObject.State>, IBackKeyAcceptable, IGachaTopObject
	{
		public enum State
		{
			In,
			Wait,
			Switch,
			Out,
		}

		public GachaTopController GachaTopCtrl { get; set; }

		public GachaPortalBannerMasterEntry PortalBannerEntry { get; set; }

		public bool IsSwitching { get; set; }

		/// <summary>
		/// The values index buttonObj, so the inspector order of buttonObj must follow this enum.
		/// </summary>
		private enum ButtonType
		{
			Law,
			AppearanceCharaNormal,
			AppearanceCharaAssurance,
			CampaignText,
			AcquisitionState,
		}

		/// <summary>
		/// ButtonPos[i] is the position of the i-th button in the built list. The normal and box
		/// arrays of Button are indexed by (int)CurrencyType.
		/// </summary>
		[System.Serializable]
		private struct Button
		{
			public string Name;
			public Vector3[] ButtonPos;
		}

		[SerializeField]
		private UIWidget anchorWidget;
		
		[SerializeField]
		private AnimationObject animationObject;

		[SerializeField]
		private GameObject[] buttonObj;

		[SerializeField]
		private GameObject prefabAppearanceCharacter;

		[SerializeField]
		private GameObject prefabCampaignText;

		[SerializeField]
		private GameObject prefabAcquisitionState;

		[SerializeField]
		private UILabel charaButtonNormalText;

		[SerializeField]
		private UILabel charaButtonNormalTextShadow;

		[SerializeField]
		private UILabel charaButtonAssuranceText;

		[SerializeField]
		private UILabel charaButtonAssuranceTextShadow;

		[SerializeField]
		private Button[] normalGachaButton;

		[SerializeField]
		private Button[] boxGachaButton;

		private GachaModel gachaModel;

		/// <summary>
		/// Refreshed in StateIn for Normal products only. It is passed to GetItemSetCommunication
		/// when the appearance dialog opens.
		/// </summary>
		private int sakashoProductLabel;

		/// <summary>
		/// Null until a Normal product is entered. For Gem gachas its length decides whether the
		/// assurance button appears and whether the normal button is centred.
		/// </summary>
		private string[] itemSetName;

		public override void Initialize()
		{
			base.Initialize();

			stateList.Add(new StateIn());
			stateList.Add(new StateWait());
			stateList.Add(new StateSwitch());
			stateList.Add(new StateOut());

			stateMachine = new StateMachine<GachaTopOtherObject>(this);
		}

		public void Initialize(Transform anchorTransform)
		{
			anchorWidget.SetAnchor(anchorTransform);

			// Cached here; ShouldShowCampaignTextButton and every handler read it.
			gachaModel = ModelFacade.Get<GachaModel>();

			animationObject.Initialize();

			Initialize();
		}

		public override void Close()
		{
			ChangeState(State.Out);
		}

		public void SwitchSceneType(GachaPortalBannerMasterEntry nextPortalBannerEntry)
		{
			PortalBannerEntry = nextPortalBannerEntry;
			ChangeState(State.Switch);
		}

		public void Launch()
		{
			ChangeState(State.In);
		}

		/// <summary>
		/// Hides every button, then re-shows only those for the product type; other product types
		/// leave all of them hidden.
		/// </summary>
		private void SetButtonLayout()
		{
			foreach (GameObject go in buttonObj)
			{
				go.SetActive(false);
			}

			if (PortalBannerEntry.ProductType == ProductType.Normal)
			{
				SetNormalGachaButton();
			}
			else if (PortalBannerEntry.ProductType == ProductType.Box)
			{
				SetBoxGachaButton();
			}

		}

		/// <summary>
		/// Builds the list in display order: Law (Gem only), CampaignText (if a banner exists),
		/// AppearanceCharaNormal, then AppearanceCharaAssurance (Gem with more than one item set).
		/// For example, Gem with a campaign and two item sets places Law, CampaignText, Normal and
		/// Assurance at ButtonPos[0] to ButtonPos[3].
		/// </summary>
		private void SetNormalGachaButton()
		{
			List<GameObject> buttonList = new List<GameObject>();
			buttonList.Clear();
			if (PortalBannerEntry.CurrencyType == CurrencyType.Gem)
			{
				buttonList.Add(buttonObj[(int)ButtonType.Law]);
			}
			if (ShouldShowCampaignTextButton())
			{
				buttonList.Add(buttonObj[(int)ButtonType.CampaignText]);
			}
			buttonList.Add(buttonObj[(int)ButtonType.AppearanceCharaNormal]);

			// Stone, Piece and Friendship share one generic label. Gem sets both the normal and
			// the assurance labels. Any other currency leaves the labels unchanged, and each
			// shadow copies its label.
			var isStoneOrPieceOrFriendship
				= PortalBannerEntry.CurrencyType == CurrencyType.Stone
				|| PortalBannerEntry.CurrencyType == CurrencyType.Piece
				|| PortalBannerEntry.CurrencyType == CurrencyType.Friendship;
			if (isStoneOrPieceOrFriendship)
			{
				charaButtonNormalText.text = Text.Get("gacha.gacha_appearance.button");
				charaButtonNormalTextShadow.text = charaButtonNormalText.text;
			}
			else if (PortalBannerEntry.CurrencyType == CurrencyType.Gem)
			{
				charaButtonNormalText.text = Text.Get("gacha.gem_gacha_appearance.normal.button");
				charaButtonNormalTextShadow.text = charaButtonNormalText.text;
				charaButtonAssuranceText.text = Text.Get("gacha.gem_gacha_appearance.assurance.button");
				charaButtonAssuranceTextShadow.text = charaButtonAssuranceText.text;
			}

			// 宝石ガチャだけ
			if (PortalBannerEntry.CurrencyType == CurrencyType.Gem
			 && itemSetName != null
			 && itemSetName.Length > 1)
			{
				buttonList.Add(buttonObj[(int)ButtonType.AppearanceCharaAssurance]);
			}
			// ボタンの配置
			for (int i = 0; i < buttonList.Count; i++)
			{
				buttonList[i].SetActive(true);
				buttonList[i].transform.localPosition = normalGachaButton[(int)PortalBannerEntry.CurrencyType].ButtonPos[i];
			}
			// 宝石ガチャだけ
			if (PortalBannerEntry.CurrencyType == CurrencyType.Gem
			 && itemSetName != null
			 && itemSetName.Length == 1)
			{
				// 天井付きのガチャが登場するまで、宝石ガチャだけ特別な並びにしなければならない。
				// 「出現キャラと倍率を見る」ボタンを中央に配置する
				int count = buttonList.Count;
				// In this branch the assurance button was not added, so the last entry is
				// AppearanceCharaNormal. Only its x is zeroed; y and z keep the ButtonPos values.
				buttonList[count - 1].transform.localPosition
					= new Vector3(0, buttonList[count - 1].transform.localPosition.y, buttonList[count - 1].transform.localPosition.z);
			}
		}

		/// <summary>
		/// Order: AcquisitionState first, then Law (Gem only), then CampaignText, each positioned
		/// by its list index.
		/// </summary>
		private void SetBoxGachaButton()
		{
			List<GameObject> buttonList = new List<GameObject>();
			buttonList.Clear();

			buttonList.Add(buttonObj[(int)ButtonType.AcquisitionState]);
			if (PortalBannerEntry.CurrencyType == CurrencyType.Gem)
			{
				buttonList.Add(buttonObj[(int)ButtonType.Law]);
			}
			if (ShouldShowCampaignTextButton())
			{
				buttonList.Add(buttonObj[(int)ButtonType.CampaignText]);
			}

			for (int i = 0; i < buttonList.Count; i++)
			{
				buttonList[i].SetActive(true);
				buttonList[i].transform.localPosition = boxGachaButton[(int)PortalBannerEntry.CurrencyType].ButtonPos[i];
			}
		}

		/// <summary>
		/// Besides answering, it initializes the button's GachaTopCampaignTextButton with the
		/// current banner. If that component is missing, it warns and returns false, which leaves
		/// the button hidden.
		/// </summary>
		private bool ShouldShowCampaignTextButton()
		{
			GachaCampaignBannerMasterEntry entry = gachaModel.GetShowGachaCampaignBanner(PortalBannerEntry.Class);
			if(entry != null)
			{
				GameObject buttonObj = this.buttonObj[(int)ButtonType.CampaignText];
				GachaTopCampaignTextButton campaignTextButton = buttonObj.GetComponent<GachaTopCampaignTextButton>();
				if(campaignTextButton != null)
				{
					GachaCampaignTextModel campaignText = new GachaCampaignTextModel(entry);
					campaignTextButton.Initialize(campaignText);
					return true;
				}
				else
				{
					Debug.LogWarning("GachaTopCampaignTextButton is not found.");
				}
			}
			return false;
		}

		public void OnAppearanceCharaButtonClickNormal()
		{
			OnAppearanceCharacterButtonClickCommon(isAssurance: false);
		}

		public void OnAppearanceCharaButtonClickAssurance()
		{
			OnAppearanceCharacterButtonClickCommon(isAssurance: true);
		}

		void OnAppearanceCharacterButtonClickCommon(bool isAssurance)
		{
			// A null itemSetName means no Normal product has been entered, so clicks are ignored.
			if (!IsCurrentState(State.Wait) || itemSetName == null)
			{
				return;
			}

			// Passed as the callback of GetItemSetCommunication with the current product label.
			System.Action action = () =>
			{
				GachaTopAppearanceCharacter appearanceDialog = GameDialogFactory.OpenDialog<GachaTopAppearanceCharacter>(gameObject.transform.parent.gameObject, prefabAppearanceCharacter);
				appearanceDialog.SetAnchor(GachaTopCtrl.MiddleUITransform);
				List<string> itemSetNames = new List<string>();
				// 宝石ガチャだけ通常・確定でItemSetを絞り込む処理を入れる
				// 両方開いた際には、絞り込んでからContentModeによる絞り込みが行われる。
				if (PortalBannerEntry.CurrencyType == CurrencyType.Gem
				 && itemSetName != null
				 && itemSetName.Length > 1)
				{
					for (int i = 0; i < itemSetName.Length; i++)
					{
						// !(a ^ b) is a == b, so this keeps the item sets whose assurable flag
						// matches the pressed button. The assurance button keeps only assurable
						// sets; the normal button keeps only the others.
						if (!(isAssurance ^ gachaModel.IsAssurableItemSet(itemSetName[i])))
						{
							itemSetNames.Add(itemSetName[i]);
						}
					}
				}
				else
				{
					itemSetNames.AddRange(itemSetName);
				}
				appearanceDialog.Initialize(PortalBannerEntry.CurrencyType, itemSetNames.ToArray(),
					isAssurance ? ContentMode.Assurance : ContentMode.Normal);

				// Fetched once, so the close handler resumes the same instance that Stop() paused.
				GachaTopFeatureCharacter featureCharacter = GachaTopCtrl.GetFeatureCharacter();
				appearanceDialog.OnCloseButtonClickAction += () =>
				{
					if (featureCharacter != null)
					{
						featureCharacter.Wait();
					}
					GachaTopCtrl.HideFilter();
				};
				if (featureCharacter != null)
				{
					featureCharacter.Stop();
				}

				GachaTopCtrl.ShowFilter();
			};

			GachaTopCtrl.GetItemSetCommunication(sakashoProductLabel, action);
		}
		
		public void OnCampaignTextButtonClick()
		{
			if (!IsCurrentState(State.Wait))
			{
				return;
			}
			// Re-read at click time; if the banner is gone, it warns and opens nothing.
			GachaCampaignBannerMasterEntry entry = gachaModel.GetShowGachaCampaignBanner(PortalBannerEntry.Class);
			if (entry == null)
			{
				Debug.LogWarning(string.Format("GachaCampaignBannerMaster( {0} ) is not found.", PortalBannerEntry.Class));
				return;
			}
			GachaCampaignTextModel campaignText = new GachaCampaignTextModel(entry);

			GachaTopCampaignText campaignTextDialog = GameDialogFactory.OpenDialog<GachaTopCampaignText>(gameObject.transform.parent.gameObject, prefabCampaignText);
			campaignTextDialog.SetAnchor(GachaTopCtrl.MiddleUITransform);
			campaignTextDialog.Initialize(campaignText);
			campaignTextDialog.OnCloseButtonClickAction += () =>
			{
				GachaTopCtrl.HideFilter();
			};
			GachaTopCtrl.ShowFilter();
		}

		public void OnLawButtonClick()
		{
			if (!IsCurrentState(State.Wait))
			{
				return;
			}
			// Touch is blocked under this key until the web view callback unguards with the same
			// string.
			TouchGuardManager.Guard("GachaTopOtherObject.SpecialLawDialog");

			GachaTopFeatureCharacter featureCharacter = GachaTopCtrl.GetFeatureCharacter();

			// Pushed onto the back history while the web view is open; Back() in the callback
			// removes it.
			HistoryManager.PushBackableElem(this);
			Singleton<WebViewManager>.Instance.OpenSpecialLawDialog((webView) =>
			{
				if (featureCharacter != null)
				{
					featureCharacter.Wait();
				}
				TouchGuardManager.Unguard("GachaTopOtherObject.SpecialLawDialog");
				Back();
			});
			if (featureCharacter != null)
			{
				featureCharacter.Stop();
			}
		}

		public void OnAcquisitionStateButtonClick()
		{
			if (!IsCurrentState(State.Wait))
			{
				return;
			}

			GachaTopAcquisitionState acquisitionStateDialog = GameDialogFactory.OpenDialog<GachaTopAcquisitionState>(gameObject.transform.parent.gameObject, prefabAcquisitionState);
			acquisitionStateDialog.SetAnchor(GachaTopCtrl.MiddleUITransform);
			// The box product id for the current entry is what the acquisition dialog is built
			// from.
			int productId = gachaModel.GetBoxGachaProductID(PortalBannerEntry);
			acquisitionStateDialog.Initialize(productId);

			acquisitionStateDialog.OnCloseButtonClickAction += () =>
			{
				GachaTopCtrl.HideFilter();
			};
			GachaTopCtrl.ShowFilter();
		}

		/// <summary>
		/// Pops only when this object is the top element, so anything pushed later is left in
		/// place.
		/// </summary>
		public void Back()
		{
			if (HistoryManager.BackableElemStack.Count > 0
				&& HistoryManager.PeekBackableElem() == this)
			{
				HistoryManager.PopBackableElem();
			}
		}

		private class StateIn : State<GachaTopOtherObject>
		{
			public override void Enter(GachaTopOtherObject owner)
			{
				// Buttons are enabled and laid out before the animation, and the item set data is
				// refreshed first, because the layout reads it.
				owner.EnableAllButton(true);
				if (owner.PortalBannerEntry.ProductType == ProductType.Normal)
				{
					owner.sakashoProductLabel = owner.gachaModel.GetSakashoProductLabel(owner.PortalBannerEntry);
					owner.itemSetName = owner.gachaModel.GetItemSetNameBySakashoProductLabel(owner.sakashoProductLabel);
				}
				owner.SetButtonLayout();
				owner.animationObject.SpringPosition(null, true, 15f);
				// The transition to Wait follows the 0.25 alpha tween, not the spring.
				owner.animationObject.TweenAlpha(
					() =>
					{
						owner.ChangeState(State.Wait);
					}, true, 0.25f);
			}

			public override void Execute(GachaTopOtherObject owner)
			{
			}

			public override void Exit(GachaTopOtherObject owner)
			{
			}
		}

		private class StateWait : State<GachaTopOtherObject>
		{
			public override void Enter(GachaTopOtherObject owner)
			{
				owner.IsSwitching = false;
			}

			public override void Execute(GachaTopOtherObject owner)
			{
			}

			public override void Exit(GachaTopOtherObject owner)
			{
			}
		}

		private class StateSwitch : State<GachaTopOtherObject>
		{
			public override void Enter(GachaTopOtherObject owner)
			{
				// Disables the buttons, fades out, and re-enters In directly without the frame
				// delay the header uses; In then lays out the new entry.
				owner.EnableAllButton(false);
				owner.animationObject.SpringPosition(null, false, 15f);
				owner.animationObject.TweenAlpha(
					() =>
					{
						owner.ChangeState(State.In);
					}, false, 0.25f);
			}

			public override void Execute(GachaTopOtherObject owner)
			{
			}

			public override void Exit(GachaTopOtherObject owner)
			{
			}
		}

		private class StateOut : State<GachaTopOtherObject>
		{
			public override void Enter(GachaTopOtherObject owner)
			{
				// Buttons are disabled; isClosed is set when the fade-out ends.
				owner.EnableAllButton(false);
				owner.animationObject.SpringPosition(null, false, 15f);
				owner.animationObject.TweenAlpha(
					() =>
					{
						owner.isClosed = true;
					}, false, 0.25f);
			}

			public override void Execute(GachaTopOtherObject owner)
			{
			}

			public override void Exit(GachaTopOtherObject owner)
			{
			}
		}
	}
}
