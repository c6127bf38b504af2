/*
 * Dialog showing how much of a product's player lot box remains. Initialize stores the product ID
 * and GachaModel, fills in the progress immediately, and spawns the contents scroll view only once
 * the dialog has opened. The close button and the back key both close the dialog and fire
 * OnCloseButtonClickAction.
 */
using System;
using System.Collections.Generic;
using Landetix.Dao.MutableDao;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Model;
using Landetix.Model.Gacha;
using TeldaRel.Localize;
using UnityEngine;

namespace Landetix.GameComponent.Gacha
{
    public class GachaTopAcquisitionState : GameDialogBase
    {
        public event Action OnCloseButtonClickAction = () => {};

        [SerializeField]
        private UILabel progressText;
        [SerializeField]
        private UISlider progressBar;
        [SerializeField]
        private GameObject progressBarObj;
        [SerializeField]
        private GameObject emptyObj;
        [SerializeField]
        private GameObject prefabScrollView;
        [SerializeField]
        private Transform parentScrollView;
        [SerializeField]
        private UIButton closeButton;

        private int productID;
        private GachaModel gachaModel;

        public void Initialize(int productID)
        {
            this.productID = productID;
            gachaModel = ModelFacade.Get<GachaModel>();
            SetProgress();
            OnDialogOpened += () =>
            {
                SpawnScrollView();
            };
        }

        private void SetProgress()
        {
            // With zero remaining, the empty marker replaces the progress bar. Otherwise the bar
            // shows remaining over total, where total is the number of lot box entries. For
            // example, 30 remaining out of 100 entries sets the slider to 0.3.
            int restCount = gachaModel.GetPlayerLotBoxRestCount(productID);
            if (restCount == 0)
            {
                progressBarObj.SetActive(false);
                emptyObj.SetActive(true);
            }
            else
            {
                progressBarObj.SetActive(true);
                emptyObj.SetActive(false);

                List<PlayerLotBoxDaoEntry> playerLotBoxDaoEntries = gachaModel.GetPlayerLotBoxEntry(productID);
                int maxCount = playerLotBoxDaoEntries.Count;

                progressText.text = Text.Get("gacha.acquisition_state_progress", restCount);
                progressBar.value = (float)restCount / (float)maxCount;
            }
        }

        private void SpawnScrollView()
        {
            GameObject scrollViewObj = GachaUITools.SpawnPrefab(prefabScrollView, parentScrollView);
            GachaTopAcquisitionStateScrollView scrollView = scrollViewObj.GetComponent<GachaTopAcquisitionStateScrollView>();
            scrollView.Initialize(productID);
        }

        public override void Close()
        {
            // Disabling the close button first stops a second tap while the dialog is closing.
            closeButton.isEnabled = false;
            base.Close();
        }

        public override void Back()
        {
            OnCloseButtonClick();
        }

        public void OnCloseButtonClick()
        {
            Close();
            if (OnCloseButtonClickAction != null)
            {
                OnCloseButtonClickAction();
                // The handler list is cleared after it fires, so later calls to OnCloseButtonClick
                // close the dialog without running the listeners again.
                OnCloseButtonClickAction = null;
            }
        }
    }
}
