using System.Collections;
using System.Collections.Generic;
using Landetix.Model;
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
    [RequireComponent(typeof(UILabel))]
    public class UIBattlePowerRecoveryTimeLabel : GameBehaviour
    {
        private UILabel label;

        public void UpdateView()
        {
            // Shows the clock time of the next recovery, refreshed each second.
            var nextRecoverTime = ModelFacade.Get<UserModel>().BattlePower.NextRecoverTime;
            this.label.text = "あと " + DateUtil.UnixTimeToDateTime(nextRecoverTime).ToShortTimeString();
        }
        
        void Awake()
        {
            this.label = this.gameObject.GetComponent<UILabel>();
        }
        
        void Start()
        {
            StartCoroutine(this.Updater());
        }

        private IEnumerator Updater()
        {
            while (true)
            {
                this.UpdateView();
                yield return new WaitForSeconds(1.0f);
            }
        }
    }
}
