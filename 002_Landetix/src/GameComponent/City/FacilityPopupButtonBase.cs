/*
 * Base for the buttons in a facility popup. Init stores the facility data, panel, overlay
 * controller and CityController that subclasses use in their click handlers. Awake hooks the
 * UIButton click to FacilityOnClick, which ignores clicks while NGUI touch is guarded. Otherwise
 * it guards touch for one frame under the concrete type name, disables this button and invokes
 * OnButtonClickAction. Subclasses call the base first, then open their dialog or start their
 * action.
 */
using System;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Model;
using Landetix.Model.City;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.City;
using Landetix.GameComponent.Hud;

namespace Landetix.GameComponent.City
{
    public class FacilityPopupButtonBase : GameBehaviour
    {
        protected FacilityMasterEntry facilityMasterData;
        protected FacilityLevelMasterEntry facilityLevelMasterData;
        protected UserFacilityDataEntry facilityPanelInfo;
        protected FacilityPanel facilityPanel;
        /// <summary>
        /// Read from the same GameObject in Awake; EnableButton and the Button property rely on
        /// Awake having run.
        /// </summary>
        private UIButton button = null;
        protected OverlayEffectController overlayController;

        protected CityController cityController;

        public Action OnButtonClickAction { get; set; }
        public Action OnSubDialogClosed { get; set; }
        
        protected UIButton Button { get { return this.button; } }

        public virtual void FacilityOnClick()
        {
            if (TouchGuardManager.IsNGUIGuarded)
            {
                return;
            }

            // The concrete class name is the guard key, so each button type holds its own guard
            // and releases only that one.
            string touchGuardKey = this.GetType().Name;
            
            TouchGuardManager.Guard(touchGuardKey);
            // A coroutine on this component releases the guard one frame later, so NGUI clicks are
            // blocked until then.
            StartCoroutine(CityUITools.FrameDelayedAction(1, () => TouchGuardManager.Unguard(touchGuardKey)));
            
            EnableButton(false);
        
            if (OnButtonClickAction != null)
            {
                OnButtonClickAction();
            }
        }
        
        public void EnableButton(bool isEnable)
        {
            this.button.isEnabled = isEnable;
        }

        public virtual void Init(FacilityMasterEntry master, FacilityLevelMasterEntry levelMaster, UserFacilityDataEntry panelInfo, FacilityPanel panel, OverlayEffectController overlayController,
			CityController cityController)
        {
            this.facilityMasterData = master;
            this.facilityLevelMasterData = levelMaster;
            this.facilityPanelInfo = panelInfo;
            this.facilityPanel = panel;
            this.overlayController = overlayController;
            this.cityController = cityController;
        }

        private void Awake()
        {
            // イベント追加
            this.button = this.gameObject.GetComponent<UIButton>();
            this.button.onClick.Add(new EventDelegate(() =>
            {
                // Checked here too, as the subclasses act after base.FacilityOnClick returns.
                if (!TouchGuardManager.IsNGUIGuarded)
                {
                    FacilityOnClick();
                }
            }));
        }
    }
} // namespace
