/*
 * Keeps a label showing the time left until the next battle power recovery, refreshed by a
 * coroutine started in Start.
 */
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
            // Shows the time left to the next recovery as minutes and seconds, refreshed each second;
            // a recovery time already passed shows 00:00.
            var nextRecoverTime = ModelFacade.Get<UserModel>().BattlePower.NextRecoverTime;
            long remainTime = System.Math.Max(0L, nextRecoverTime - DateUtil.UnixTimeAsSecs());
            // Splits whole seconds into minutes and seconds: 125 seconds remaining gives あと 02:05.
            this.label.text = "あと " + string.Format("{0:D2}:{1:D2}", remainTime / 60, remainTime % 60);
        }
        
        void Awake()
        {
            // Cached in Awake so the label is set before Start's first UpdateView.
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
