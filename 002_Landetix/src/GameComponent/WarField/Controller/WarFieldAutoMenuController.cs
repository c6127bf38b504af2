/*
 * Manages a pop-up auto-settings menu with two toggles, auto and skip battle. Open enables the
 * menu's colliders and toggles, syncs the toggles to the player's current settings, registers with
 * the back-key history, and plays the "AutoIN" clip under a touch guard. Close plays "AutoOut"
 * and, when it ends, disables input, deregisters, releases its guard and calls the stored onClosed
 * callback. HandleAutoSettingUpdated and HandleSkipBattleSettingUpdated write toggle values with
 * the change handlers muted, so updates made by code play no select sound. The back key and the
 * close button both route to Close.
 */
namespace Landetix.GameComponent.WarField.Controller
{
    using Landetix.GameComponent.Common;
    using Landetix.GameComponent.Common.Sound;
    using Landetix.GameComponent.WarField.Model;
    using System;
    using System.Collections;
    using UnityEngine;

    public class WarFieldAutoMenuController : GameBehaviour, TeldaRel.Scene.IBackKeyAcceptable
    {
        [SerializeField]
        private UIToggle autoSettingToggle;
        [SerializeField]
        private UIToggle skipBattleSettingToggle;
        [SerializeField]
        private Animation menuAnimation;
        [SerializeField]
        private AnimatedAlpha menuAnimatedAlpha;
        [SerializeField]
        private Collider menuCollider;
        [SerializeField]
        private UIButton closeButton;
        [SerializeField]
        private Collider closeButtonCollider;
        private IPlayer player;
        private bool isOpen;
        private Action onClosed;
        private bool onChangeAutoSettingValueEnabled;
        private bool onChangeSkipBattleSettingValueEnabled;

        /// <summary>
        /// Starting state: closed, both toggles off and non-interactive, menu at alpha 0, with the
        /// toggles then synced to the player if one was given.
        /// </summary>
        public void Initialize(IPlayer player)
        {
            this.player = player;
            this.isOpen = false;
            this.autoSettingToggle.value = false;
            this.skipBattleSettingToggle.value = false;
            this.menuCollider.enabled = false;
            this.autoSettingToggle.enabled = false;
            this.skipBattleSettingToggle.enabled = false;
            this.menuAnimatedAlpha.alpha = 0f;
            this.onChangeAutoSettingValueEnabled = true;
            this.onChangeSkipBattleSettingValueEnabled = true;
            this.EnableCloseButtonCollider(false);
            if (this.player != null)
            {
                this.HandleAutoSettingUpdated(this.player.IsAuto);
                this.HandleSkipBattleSettingUpdated(this.player.SkipBattleEnabled);
            }
        }

        public void Open(Action onBeforeOpen = null, Action onOpened = null, Action onClosed = null)
        {
            // When already open, onOpened fires at once; the open sequence below still runs and
            // calls it again when the clip ends.
            if (this.isOpen && (onOpened != null))
            {
                onOpened();
            }
            if (onBeforeOpen != null)
            {
                onBeforeOpen();
            }
            // The key includes the instance ID so separate menus use separate guards; the same key
            // is released in the animation callback.
            string key = "WarFieldAutoMenuController.Open." + base.GetInstanceID();
            TouchGuardManager.Guard(key);
            // While registered, the back key calls Back, which closes the menu; Close removes the
            // registration once its clip ends.
            TeldaRel.Scene.HistoryManager.PushBackableElem(this);
            this.EnableCloseButtonCollider(true);
            this.menuCollider.enabled = true;
            this.autoSettingToggle.enabled = true;
            this.skipBattleSettingToggle.enabled = true;
            // Replaces any callback set earlier through OnClosedAction, even with null.
            this.onClosed = onClosed;
            this.isOpen = true;
            if (this.player != null)
            {
                this.HandleAutoSettingUpdated(this.player.IsAuto);
                this.HandleSkipBattleSettingUpdated(this.player.SkipBattleEnabled);
            }
            this.PlayOpenAnimation(delegate {
                TouchGuardManager.Unguard(key);
                if (onOpened != null)
                {
                    onOpened();
                }
            });
        }

        public void Close()
        {
            // The stored callback is taken and cleared, so a second Close before a new Open finds
            // nothing to call.
            Action onClosed = this.onClosed;
            this.onClosed = null;
            // When already closed, the callback fires at once; the close sequence still runs and
            // calls the local copy again when the clip ends.
            if (!this.isOpen && (onClosed != null))
            {
                onClosed();
            }
            string key = "WarFieldAutoMenuController.Close." + base.GetInstanceID();
            TouchGuardManager.Guard(key);
            // isOpen is cleared before the clip plays, so IsOpen reads false during the close
            // animation while input stays enabled until it ends.
            this.isOpen = false;
            this.PlayCloseAnimation(delegate {
                this.menuCollider.enabled = false;
                this.autoSettingToggle.enabled = false;
                this.skipBattleSettingToggle.enabled = false;
                this.EnableCloseButtonCollider(false);
                TeldaRel.Scene.HistoryManager.RemoveBackableElem(this);
                TouchGuardManager.Unguard(key);
                if (onClosed != null)
                {
                    onClosed();
                }
            });
        }

        public void Back()
        {
            this.Close();
        }

        /// <summary>
        /// Plays the select sound only for changes that happen while the flag is set;
        /// HandleAutoSettingUpdated clears it around its own write.
        /// </summary>
        public void OnChangeAutoSettingValue()
        {
            if (this.onChangeAutoSettingValueEnabled)
            {
                DeALAudio.Instance.Play("CommonUISE", "Select_Normal", null);
            }
        }

        public void OnChangeSkipBattleSettingValue()
        {
            if (this.onChangeSkipBattleSettingValueEnabled)
            {
                DeALAudio.Instance.Play("CommonUISE", "Select_Normal", null);
                if (this.player != null)
                {
                    global::Debug.Log("SkipBattleSetting value changed: " + this.skipBattleSettingToggle.value);
                }
            }
        }

        public void OnClickCloseButton()
        {
            this.Close();
        }

        /// <summary>
        /// Writes only when the value differs, and clears the flag around the write so
        /// OnChangeAutoSettingValue, if it runs during it, plays no sound.
        /// </summary>
        public void HandleAutoSettingUpdated(bool value)
        {
            if (value != this.autoSettingToggle.value)
            {
                this.onChangeAutoSettingValueEnabled = false;
                this.autoSettingToggle.value = value;
                this.onChangeAutoSettingValueEnabled = true;
            }
        }

        /// <summary>
        /// Same muting pattern as HandleAutoSettingUpdated, applied to the skip-battle toggle and
        /// its handler.
        /// </summary>
        public void HandleSkipBattleSettingUpdated(bool value)
        {
            if (value != this.skipBattleSettingToggle.value)
            {
                this.onChangeSkipBattleSettingValueEnabled = false;
                this.skipBattleSettingToggle.value = value;
                this.onChangeSkipBattleSettingValueEnabled = true;
            }
        }

        private void PlayOpenAnimation(Action callback)
        {
            base.StartCoroutine(this.PlayAnimation("AutoIN", callback));
        }

        private void PlayCloseAnimation(Action callback)
        {
            base.StartCoroutine(this.PlayAnimation("AutoOut", callback));
        }

        /// <summary>
        /// Waits each frame until the clip stops playing; a disabled Animation component also ends
        /// the wait, so the callback still runs.
        /// </summary>
        private IEnumerator PlayAnimation(string clipName, Action callback)
        {
            this.menuAnimation.Play(clipName);
            while (this.menuAnimation.enabled && this.menuAnimation.IsPlaying(clipName))
            {
                yield return null;
            }
            if (callback != null)
            {
                callback();
            }
        }

        private void EnableCloseButtonCollider(bool enable)
        {
            this.closeButtonCollider.enabled = enable;
        }

        /// <summary>
        /// True from the start of an Open call and false from the start of a Close call, not from
        /// when their animations end.
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return this.isOpen;
            }
        }

        public bool AutoSettingValue
        {
            get
            {
                return this.autoSettingToggle.value;
            }
        }

        public bool SkipBattleSettingValue
        {
            get
            {
                return this.skipBattleSettingToggle.value;
            }
        }

        /// <summary>
        /// Write-only; sets the callback Close invokes, and a later Open replaces it with its own
        /// onClosed argument.
        /// </summary>
        public Action OnClosedAction
        {
            set
            {
                this.onClosed = value;
            }
        }
    }
}
