/*
 * Shows how many of one battle-power recovery item the player owns and, when dim colouring is on,
 * makes its icon blink to point at the item worth using. Each controller is paired with a partner
 * controller through Setup so it can compare recovery amounts and read the partner's stock.
 * Initialize and Setup must both run before UpdateDisplay, because the comparison reads the model
 * and the partner without null checks. Blinking is a ping-pong colour tween from the grey default
 * to a brighter grey, and stopping it restores the default grey.
 */
using UnityEngine;
using Landetix.Model.RankMatch;
using Landetix.Model.Inventory;

namespace Landetix.GameComponent.RankMatch
{
    public class RmcRecoverBattlePowerItemController : GameBehaviour
    {
        [SerializeField] private UILabel itemAmountLabel;
        [SerializeField] private UITexture itemIconTexture;

        private RmcRecoverBattlePowerItemModel recoverBPItemModel;
        private RmcRecoverBattlePowerItemController anotherItemCtrl;
        private TweenColor tweenColor;

        /// <summary>
        /// When false, UpdateDisplay only refreshes the count label and never starts or stops
        /// blinking.
        /// </summary>
        private bool useDimColor;
        private static readonly Color defaultIconColor = new Color (0.5f, 0.5f, 0.5f);
        private static readonly Color brightIconColor = new Color (0.65f, 0.65f, 0.65f);

        public uint ItemAmount {
            get {
                return recoverBPItemModel.ItemAmount;
            }
        }

        public int RecoverAmount {
            get {
                return recoverBPItemModel.RecoverAmount;
            }
        }

        public void Initialize(bool useDimColor)
        {
            this.useDimColor = useDimColor;
        }

        public void Setup(RmcRecoverBattlePowerItemModel recoverBPItemModel, RmcRecoverBattlePowerItemController anotherItemCtrl)
        {
            this.recoverBPItemModel = recoverBPItemModel;
            this.anotherItemCtrl = anotherItemCtrl;
        }
    
        public void UpdateDisplay ()
        {
            itemAmountLabel.text = ItemAmount.ToString ();
            
            if (!useDimColor) {
                return;
            }
            
            // The item with the smaller recovery blinks whenever it can be consumed. For example,
            // with 10 against 30, the 10 item blinks if usable. The larger item, or either one
            // when the amounts are equal, blinks only when the partner has no stock left.
            if (RecoverAmount < anotherItemCtrl.RecoverAmount) {
                if (recoverBPItemModel.CanConsume) {
                    StartBlink ();
                } else {
                    StopBlink ();
                }
            }else {
                if (anotherItemCtrl.ItemAmount <= 0 && recoverBPItemModel.CanConsume) {
                    StartBlink ();
                } else {
                    StopBlink ();
                }
            }
            
        }

        private void StartBlink ()
        {
            // Begin returns the tween on the icon's object, and it is kept so StopBlink can
            // disable it later.
            tweenColor = TweenColor.Begin (itemIconTexture.gameObject, 0.5f, brightIconColor);
            tweenColor.style = UITweener.Style.PingPong;
        }

        private void StopBlink ()
        {
            // A null tween means blinking never started, but the colour is still reset below.
            if (tweenColor != null) {
                tweenColor.enabled = false;
            }
            itemIconTexture.color = defaultIconColor;
        }

    }
}
