/*
 * Shows a dialog that previews a facility's next level. Initialize reads the next level's master
 * data and uses it to fill the cost labels, the parameter grid, the icon and the level text, then
 * moves the layout sections when the grid has more than two rows. The level-up button either
 * queues a hand-off to the city controller on OnDialogClosed (when the build is blocked or no
 * carpenter is free) or levels the panel up directly, and then closes. The isOpened flag is set
 * one frame after OnOpen and gates both Close and the facility-list button. isResetHeaderObject
 * decides whether closing resets the HUD header items. Initialize must run before any handler,
 * since every handler reads the fields it sets.
 */
using TeldaRel.Localize;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.City;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.Tutorial;
using Landetix.Model;
using Landetix.Model.City;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.City
{
	public class FacilityLevelUpPopup : CityDialogBase
	{
		[SerializeField]
		private UIButton upgradeButton;

		[SerializeField]
		private UIButton unlockPopupButton;

		[SerializeField]
		private FacilityIcon facilityIcon;

		[SerializeField]
		private UILabel timeLabel;

		[SerializeField]
		private UILabel moneyLabel;

		[SerializeField]
		private UILabel materialLabel;

		[SerializeField]
		private UILabel titleLabel;

		[SerializeField]
		private UILabel descriptionLabel;

		[SerializeField]
		private UILabel levelLabel;

		[SerializeField]
		private FacilityParameterGrid parameterGrid;

		[SerializeField]
		private GameObject cityNextFacilityPrefab;

		[SerializeField]
		private Color facilityLevelColorDefault;

		[SerializeField]
		private Color facilityLevelColorMax;

		[SerializeField]
		private GameObject imageRoot;

		[SerializeField]
		private GameObject levelRoot;

		[SerializeField]
		private GameObject requirementsRoot;

		[SerializeField]
		private GameObject parametersRoot;

		[SerializeField]
		private Transform imageTransform4Params;

		[SerializeField]
		private Transform levelTransform4Params;

		[SerializeField]
		private Transform requirementsTransform4Params;

		[SerializeField]
		private Transform parametersTransform4Params;

		[SerializeField]
		private ButtonDisabler buttonDisabler;

		[SerializeField]
		private UITexture backgroundTexture;

		/// <summary>
		/// Master entry for the level after the player's current one. It is null when the facility
		/// is already at its highest level; then the upgrade button is disabled and the icon and
		/// level text fall back to the current level.
		/// </summary>
		private FacilityLevelMasterEntry nextLevelMaster;

		private FacilityMasterEntry facilityMaster;

		private FacilityLevelMasterEntry facilityLevelMaster;

		private FacilityPanel panel;

		private UserFacilityDataEntry facilityPanelInfo;

		private CityController cityController;

		private CityModel cityModel;

		/// <summary>
		/// Becomes true one frame after OnOpen. Until then Close and OnFacilityListClicked return
		/// at once, so taps during the opening frame do nothing.
		/// </summary>
		private bool isOpened;

		/// <summary>
		/// Cleared when closing hands control to another city-controller flow, so OnClose leaves
		/// the header items alone for that flow.
		/// </summary>
		private bool isResetHeaderObject = true;

		private void Start()
		{
			LoadAssets();
		}

		/// <summary>
		/// Sets the common popup background from the resource cache, but only when a texture widget
		/// is assigned in the inspector.
		/// </summary>
		private void LoadAssets()
		{
			if (this.backgroundTexture != null)
			{
				string texturePath = Library.Resource.Path.Common.PopupBGPath(Library.Resource.Path.Common.EPopupBG.Common);
				this.backgroundTexture.mainTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(texturePath);
			}
		}

		/// <summary>
		/// Hides this dialog and, once the hide finishes, spawns the next-facility dialog as a
		/// sibling under the same parent and on the same layer. When that dialog closes, the header
		/// items are highlighted again and this dialog is shown.
		/// </summary>
		public void OnFacilityListClicked()
		{
			if (!isOpened)
			{
				return;
			}
			if (cityNextFacilityPrefab == null)
			{
				Debug.LogWarning("cityNextFacilityPrefab is null");
				return;
			}
			string touchGuardKey = GetType().Name;
			// Touch input stays guarded while the dialog hides, and the guard is released first
			// thing in the hide callback.
			TouchGuardManager.Guard(touchGuardKey);
			Hide(delegate
			{
				TouchGuardManager.Unguard(touchGuardKey);
				GameObject dialogObject = UnityEngine.Object.Instantiate(cityNextFacilityPrefab);
				dialogObject.transform.parent = base.gameObject.transform.parent.transform;
				dialogObject.transform.localScale = UnityEngine.Vector3.one;
				dialogObject.transform.localPosition = Vector3.zero;
				dialogObject.transform.localRotation = Quaternion.identity;
				NGUITools.SetLayer(dialogObject, base.gameObject.layer);
				GameDialogBase dialog = dialogObject.GetComponent<GameDialogBase>();
				dialog.SetAnchor(cityController.UIRoot.transform);
				dialog.OnDialogClosed = (Action)Delegate.Combine(dialog.OnDialogClosed, (Action)delegate
				{
					HudManager.Header.HighlightObject(Landetix.GameComponent.Hud.Header.ObjectType.Carpenter);
					HudManager.Header.HighlightObject(Landetix.GameComponent.Hud.Header.ObjectType.MoneyAndMeterial);
					HudManager.Header.HighlightObject(Landetix.GameComponent.Hud.Header.ObjectType.Rank);
					Show(null);
				});
				dialog.LateOpen();
				// The header items stay reset while the next-facility dialog is open; its close
				// callback above highlights them again.
				HudManager.Header.ResetObject(Landetix.GameComponent.Hud.Header.ObjectType.Rank);
				HudManager.Header.ResetObject(Landetix.GameComponent.Hud.Header.ObjectType.Carpenter);
				HudManager.Header.ResetObject(Landetix.GameComponent.Hud.Header.ObjectType.MoneyAndMeterial);
			});
		}

		public void Initialize(FacilityMasterEntry facilityMaster, FacilityLevelMasterEntry facilityLevelMaster, UserFacilityDataEntry panelInfo, FacilityPanel panel, CityController cityController)
		{
			this.facilityMaster = facilityMaster;
			this.facilityLevelMaster = facilityLevelMaster;
			facilityPanelInfo = panelInfo;
			this.panel = panel;
			this.cityController = cityController;
			cityModel = ModelFacade.Get<CityModel>();
			// Looks up the entry for FacilityLevel + 1. For example, a level 3 facility gets the
			// level 4 entry, or null if no level 4 exists.
			nextLevelMaster = cityModel.GetFacilityLevelMasterData(this.facilityMaster.FacilityID, facilityPanelInfo.FacilityLevel + 1);
			SetBuildRequirements(nextLevelMaster);
			parameterGrid.GenerateGrid(this.facilityMaster, this.facilityLevelMaster, nextLevelMaster);
			facilityIcon.SetFacility((int)this.facilityMaster.ID, (nextLevelMaster == null) ? this.facilityLevelMaster.Level : nextLevelMaster.Level);
			titleLabel.text = this.facilityMaster.Name;
			descriptionLabel.text = this.facilityMaster.Description;
			levelLabel.text = CityUITools.NumericStringHalfToFull(((nextLevelMaster == null) ? this.facilityLevelMaster.Level : nextLevelMaster.Level).ToString());
			if (nextLevelMaster == null)
			{
				upgradeButton.isEnabled = false;
			}
			// Only castles keep the unlock button, and it is enabled only when the current
			// main-castle level still has locked facilities.
			if (CityModel.IsCastle(this.facilityMaster.FacilityID))
			{
				List<FacilityBuildMaxMasterEntry> lockedFacilities = cityModel.GetLockedFacilities(cityModel.GetMainCastleLevel());
				bool isEnabled = lockedFacilities.Count > 0;
				unlockPopupButton.isEnabled = isEnabled;
			}
			else
			{
				unlockPopupButton.gameObject.SetActive(false);
			}
			// With three or more parameter rows, the four sections move to the alternate positions
			// held by the *4Params transforms.
			if (parameterGrid.NumParams > 2)
			{
				imageRoot.transform.localPosition = imageTransform4Params.localPosition;
				levelRoot.transform.localPosition = levelTransform4Params.localPosition;
				requirementsRoot.transform.localPosition = requirementsTransform4Params.localPosition;
				parametersRoot.transform.localPosition = parametersTransform4Params.localPosition;
			}
			TutorialDirector.Instance.RegisterNGUIMaskedGameObject(TouchMaskDataHolder.TutorialMaskID.CityCastleLevelUpDialogSelection, upgradeButton.gameObject);
		}

		/// <summary>
		/// Fills the time, money and material labels. Each cost is wrapped in an NGUI color tag:
		/// red when the player holds less than the cost, black otherwise. For example, Money 500
		/// against a cost of 800 shows red. Nothing is written when there is no next level.
		/// </summary>
		private void SetBuildRequirements(FacilityLevelMasterEntry levelMaster)
		{
			if (nextLevelMaster != null)
			{
				// LevelUpTime is read as seconds; for example, 5400 gives a span of 1 h 30 min.
				TimeSpan time = new TimeSpan(0, 0, nextLevelMaster.LevelUpTime);
				timeLabel.text = CityUITools.FormattedShortTimeString(time);
				string moneyColor = (cityModel.UserModel.Money < levelMaster.LevelUpMoneyCost) ? Landetix.GameComponent.Common.GameColor.Hex.Red : Landetix.GameComponent.Common.GameColor.Hex.Black;
				moneyLabel.text = "[" + moneyColor + "]" + nextLevelMaster.LevelUpMoneyCost;
				string materialColor = (cityModel.UserModel.Material < levelMaster.LevelUpMaterialCost) ? Landetix.GameComponent.Common.GameColor.Hex.Red : Landetix.GameComponent.Common.GameColor.Hex.Black;
				materialLabel.text = "[" + materialColor + "]" + levelMaster.LevelUpMaterialCost;
			}
		}

		/// <summary>
		/// The follow-up action is added to OnDialogClosed, so the controller acts only after this
		/// dialog has closed. Buttons are disabled before closing so the click cannot repeat.
		/// </summary>
		public void OnLevelUpButtonClick()
		{
			if (nextLevelMaster == null)
			{
				AlertDialog.OpenOk(base.gameObject.transform, string.Empty, Text.Get("max_level_warning_msg"));
			}
			buttonDisabler.DisableAllButtons();
			// Any status other than None means construction is blocked; the controller reports it
			// after the close.
			if (CanNotConstruct.GetCanNotConstructionStatus(nextLevelMaster) != Landetix.GameComponent.Common.UI.CanNotConstructStatus.None)
			{
				OnDialogClosed = (Action)Delegate.Combine(OnDialogClosed, (Action)delegate
				{
					cityController.CanNotConstruct(nextLevelMaster);
				});
				isResetHeaderObject = false;
				Close();
			}
			else
			{
				CityModel cityModel = ModelFacade.Get<CityModel>();
				if (!cityModel.CanUseCarpenter())
				{
					OnDialogClosed = (Action)Delegate.Combine(OnDialogClosed, (Action)delegate
					{
						cityController.EmployCarpenter(EmployCarpenterMessageMode.NotEnoughCarpenter, panel, -1);
					});
					isResetHeaderObject = false;
					Close();
				}
				else
				{
					// Only this path actually starts the level-up, and OnClose resets the header
					// items as usual.
					panel.LevelUpFacility();
					Close();
				}
			}
		}

		/// <summary>
		/// Does nothing before the dialog has finished opening; otherwise it locks all buttons
		/// before the base close.
		/// </summary>
		public override void Close()
		{
			if (!isOpened)
			{
				return;
			}
			buttonDisabler.DisableAllButtons();
			base.Close();
		}

		protected override void OnClose()
		{
			base.OnClose();
			if (isResetHeaderObject)
			{
				HudManager.Header.ResetObject(Landetix.GameComponent.Hud.Header.ObjectType.MoneyAndMeterial);
				HudManager.Header.ResetObject(Landetix.GameComponent.Hud.Header.ObjectType.Rank);
				HudManager.Header.ResetObject(Landetix.GameComponent.Hud.Header.ObjectType.Carpenter);
			}
		}

		/// <summary>
		/// Advances the tutorial trigger for the castle view, then sets isOpened on the next frame.
		/// </summary>
		protected override void OnOpen()
		{
			base.OnOpen();
			TutorialDirector.Instance.TryProgress(Landetix.Dao.MasterData.TutorialProcess.TutorialFlowTrigger.CityCastleView);
			StartCoroutine(WaitForNextFrame(delegate
			{
				isOpened = true;
			}));
		}

		/// <summary>
		/// Yields once so the callback runs on the following frame; a null callback is skipped.
		/// </summary>
		private IEnumerator WaitForNextFrame(Action callback)
		{
			yield return null;
			if (callback != null)
			{
				callback();
			}
		}
	}
}
