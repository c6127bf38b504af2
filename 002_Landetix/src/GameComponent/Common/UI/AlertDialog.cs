/*
 * Builds and shows a modal NGUI dialog from a Resources prefab with a title, a description and
 * one, two or three buttons. The Open* helpers map a button index to caller callbacks and pass
 * them to Open. Open instantiates the prefab with MakeDialog and SetupTransform, fills it in with
 * Setup, and then either opens it at once or, for error dialogs, hands it to AlertDialogManager,
 * which shows error dialogs one at a time. The GameDialogBase overrides hook the open and close
 * lifecycle. They run the caller's activate and effect callbacks, keep the panel redrawn during
 * animations and, for error dialogs, lock input by disabling every other UICamera until the dialog
 * closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.Scene;
using Landetix.GameComponent.Common.UI;
using UnityEngine;


namespace Landetix.GameComponent.Common.UI
{
    /// <summary>
    /// 汎用アラートダイアログ.
    /// </summary>
    [RequireComponent(typeof(UIPanel))]
    public class AlertDialog : GameDialogBase
    {
        /// <summary>
        /// Both prefab paths are loaded from Resources in MakeDialog, and isErrorDialog picks which
        /// one.
        /// </summary>
        private const string alertDialogPrefabName = "Prefabs/Common/AlertDialog";
        private const string errorDialogPrefabName = "Prefabs/Common/ErrorDialog";

        [SerializeField]
        private UILabel titleLabel;

        [SerializeField]
        private UILabel descriptionLabel;

        [SerializeField]
        private UISprite grayMask;

        [SerializeField]
        private Transform oneButton;

        [SerializeField]
        private Transform twoButtons;

        [SerializeField]
        private Transform threeButtons;

        [SerializeField]
        private UIPanel panel;

        [SerializeField]
        private GameObject titleBackground;

        /// <summary>
        /// When false, Back and Cancel are ignored, so the dialog can only be left through one of
        /// its buttons.
        /// </summary>
        private bool cancelable;

        /// <summary>
        /// Runs after the base OnCancel, only when a cancel actually went through.
        /// </summary>
        private Action onCancel;

        /// <summary>
        /// Called with true at the start of PrepareOpen and with false at the start of OnClose.
        /// </summary>
        private Action<bool> activateAction;

        /// <summary>
        /// Called with true when the open effect starts and false when the close effect starts;
        /// both calls pass the length of OpenDialogAnimationClip.
        /// </summary>
        private Action<bool, float> playEffectAction;

        /// <summary>
        /// Set by SetupTransform. It decides whether Open queues the dialog, whether other UI
        /// cameras are locked, and whether Update hides the dialog during scene switches.
        /// </summary>
        private bool isErrorDialog;

        /// <summary>
        /// Gets or sets a val that determines whether draw a gray mask or not.
        /// </summary>
        /// <value><c>true</c> if the gray mask is shown.</value>
        [SerializeField]
        public bool GrayMask
        {
            get
            {
                // Reads activeSelf, so it reports the mask's own flag even if a parent is
                // inactive; with no mask assigned it is always false.
                return grayMask != null ? grayMask.gameObject.activeSelf : false;
            }

            set
            {
                // With no mask assigned, setting the value does nothing.
                if (grayMask != null)
                {
                    grayMask.gameObject.SetActive(value);
                }
            }
        }

        public bool IsErrorDialog
        {
            get
            {
                return this.isErrorDialog;
            }
        }

        /// <summary>
        /// Opens the "Ok" dialog.
        /// </summary>
        /// <returns>The ok.</returns>
        /// <param name="parent">Parent.</param>
        /// <param name="title">Title.</param>
        /// <param name="description">Description.</param>
        /// <param name="onClickOk">On click ok.</param>
        /// <param name="cancelable">If set to <c>true</c> cancelable.</param>
        /// <param name="onCancel">On cancel.</param>
        /// <param name="activateAction">If set to <c>true</c> activate action.</param>
        public static AlertDialog OpenOk(Transform parent, string title, string description, Action onClickOk = null, bool cancelable = true, Action onCancel = null, Action<bool> activateAction = null, Action<bool, float> playEffectAction = null, bool isErrorDialog = false)
        {
            // Index 0 is the only button. Setup's click wrapper closes the dialog after this runs,
            // whether or not onClickOk is null.
            System.Action<int> onClickButton = (index) =>
            {
                switch (index)
                {
                    case 0:
                        if (onClickOk != null)
                        {
                            onClickOk();
                        }
                        break;
                }
            };

            // The single label is empty and the button gets the btn_confirm sprite; the two sound
            // arrays give that button its click sound.
            return Open(parent, title, description, new [] { string.Empty }, new [] { "btn_confirm" }, onClickButton, cancelable, onCancel, activateAction, playEffectAction, new [] { "CommonUISE" }, new [] { "Okay" }, isErrorDialog);
        }

        public static AlertDialog OpenCloseDialog(Transform parent, string title, string description, Action onClickOk = null, bool cancelable = true, Action onCancel = null, Action<bool> activateAction = null, Action<bool, float> playEffectAction = null, bool isErrorDialog = false)
        {
            // Same mapping as OpenOk; only the button sprite and click sound name differ in the
            // call below.
            System.Action<int> onClickButton = (index) =>
            {
                switch (index)
                {
                    case 0:
                        if (onClickOk != null)
                        {
                            onClickOk();
                        }
                        break;
                }
            };

            return Open(parent, title, description, new [] { string.Empty }, new [] { "ButtonClose" }, onClickButton, cancelable, onCancel, activateAction, playEffectAction, new [] { "CommonUISE" }, new [] { "Close" }, isErrorDialog);
        }
        
        /// <summary>
        /// Opens the "Renewal" dialog.
        /// </summary>
        /// <returns>The renewal.</returns>
        /// <param name="parent">Parent.</param>
        /// <param name="title">Title.</param>
        /// <param name="description">Description.</param>
        /// <param name="onClickOk">On click OK.</param>
        /// <param name="cancelable">If set to <c>true</c> cancelable.</param>
        /// <param name="onCancel">On cancel.</param>
        /// <param name="activateAction">If set to <c>true</c> activate action.</param>
        public static AlertDialog OpenRenewal(Transform parent, string title, string description, Action onClickOk = null, bool cancelable = true, Action onCancel = null, Action<bool> activateAction = null, Action<bool, float> playEffectAction = null, bool isErrorDialog = false)
        {
            System.Action<int> onClickButton = (index) =>
            {
                switch (index)
                {
                    case 0:
                        if (onClickOk != null)
                        {
                            onClickOk();
                        }
                        break;
                }
            };

            // imageNames is null here, so Setup leaves the prefab's button sprite alone and only
            // the localized label text is shown.
            AlertDialog alert = Open(parent, title, description, new[] { TeldaRel.Localize.Text.Get("button.renewal") }, null, onClickButton, cancelable, onCancel, activateAction, playEffectAction, new[] { "CommonUISE" }, new[] { "Okay" }, isErrorDialog);

            // Runs after Open has returned, so it overrides the label styling Setup left; the text
            // itself was already set by Setup.
            UILabel label = alert.oneButton.gameObject.GetComponentsInChildren<UILabel>(true)[0];
            label.fontSize = 32;
            label.applyGradient = true;
            label.gradientBottom = new Color(237f / 255f, 212f / 255f, 117f / 255f);

            return alert;
        }
        /// <summary>
        /// Opens the "Yes No" dialog.
        /// </summary>
        /// <returns>The yes no.</returns>
        /// <param name="parent">Parent.</param>
        /// <param name="title">Title.</param>
        /// <param name="description">Description.</param>
        /// <param name="onClickYes">On click yes.</param>
        /// <param name="onClickNo">On click no.</param>
        /// <param name="cancelable">If set to <c>true</c> cancelable.</param>
        /// <param name="onCancel">On cancel.</param>
        /// <param name="activateAction">If set to <c>true</c> activate action.</param>
        public static AlertDialog OpenYesNo(Transform parent, string title, string description, Action onClickYes = null, Action onClickNo = null, bool cancelable = true, Action onCancel = null, Action<bool> activateAction = null, Action<bool, float> playEffectAction = null, bool isErrorDialog = false)
        {
            // Index 0 is No and 1 is Yes. This matches the order of the sprite names in the call
            // below, which Setup picks by each button's buttonId.
            System.Action<int> onClickButton = (index) =>
            {
                switch (index)
                {
                    case 0:
                        if (onClickNo != null)
                        {
                            onClickNo();
                        }
                        break;

                    case 1:
                        if (onClickYes != null)
                        {
                            onClickYes();
                        }
                        break;
                }
            };

            return Open(parent, title, description, new[] { string.Empty, string.Empty }, new[] { "ButtonNo", "ButtonYes" }, onClickButton, cancelable, onCancel, activateAction, playEffectAction, new[] { "CommonUISE", "CommonUISE" }, new[] { "Cancel", "Okay" }, isErrorDialog);
        }

        public static AlertDialog Open(Transform parent, string title, string description, string[] labels, string[] imageNames = null, System.Action<int> onClickButton = null, bool cancelable = true, Action onCancel = null, Action<bool> activateAction = null, Action<bool, float> playEffectAction = null, string[] seBankNames = null, string[] seNames = null, bool isErrorDialog = false)
        {
            // Order matters. The instance is created and configured, including being deactivated
            // at the end of Setup, before it is either opened or queued.
            AlertDialog dialog = MakeDialog(parent, isErrorDialog);
            DontDestroyOnLoad(dialog);
            // Wraps the callback so that a null onClickButton is never invoked.
            dialog.Setup(title, description, labels, imageNames, (int param) =>
            {
                if (onClickButton != null)
                {
                    onClickButton(param);
                }
            }, cancelable, onCancel, activateAction, playEffectAction, seBankNames, seNames);

            // AlertDialogの自動キューイング
            if (dialog.IsErrorDialog)
            {
                // The manager opens the dialog only when it reaches the head of the queue, so it
                // may stay hidden while an earlier error dialog is showing.
                AlertDialogManager.EnqueueDialog(dialog);
            }
            else
            {
                // Non-error dialogs open immediately, even if other dialogs are already showing.
                dialog.Open();
            }

            return dialog;
        }

        /// <summary>
        /// Opens the quit application dialog.
        /// </summary>
        /// <returns>The quit application dialog.</returns>
        public static AlertDialog OpenQuitApplicationDialog()
        {
            // Built as an error dialog, so it is queued and not parented. Yes calls
            // Application.Quit; No and cancel only close the dialog.
            AlertDialog dialog = AlertDialog.OpenYesNo(null, TeldaRel.Localize.Text.Get("quit_game"), TeldaRel.Localize.Text.Get("quit_game_message"), () =>
            {
                UnityEngine.Application.Quit();
            }, null, true, null, null, null, isErrorDialog: true);

            // 操作ロック用のグレーマスクを出す.
            dialog.GrayMask = true;
            // The gray mask is turned on after Open has run, so a queued dialog already has it
            // when it is finally shown.
            return dialog;
        }

        protected static AlertDialog MakeDialog(Transform parent = null, bool isErrorDialog = false)
        {
            // Example: with isErrorDialog true the ErrorDialog prefab is loaded, and the parent
            // stays null even if one was passed.
            string prefabName = isErrorDialog ? errorDialogPrefabName : alertDialogPrefabName;
            // The cast yields null if the Resources asset is missing or has no Transform;
            // SetupTransform would then fail on it.
            Transform dialogTransform = Instantiate(Resources.Load(prefabName, typeof(Transform))) as Transform;

            // ErrorDialog とそれ以外のDialogで生成するparentを分ける
            if (parent == null && !isErrorDialog)
            {
                // Only non-error dialogs fall back to a visible UI root; error dialogs stay at the
                // scene root.
                parent = UIMisc.GetVisibleUITransform();
            }

            // Also stores isErrorDialog on the component, which every later branch reads.
            return SetupTransform(parent, dialogTransform, isErrorDialog);
        }

        protected static AlertDialog SetupTransform(Transform parent, Transform dialog, bool isErrorDialog = false)
        {
            // ErrorDialog専用オブジェクトには、parentをセットしないようにする.
            if (isErrorDialog == false)
            {
                // Reparenting happens before the local transform reset below, so the reset is
                // relative to the new parent. For an unparented error dialog the reset puts it at
                // the world origin.
                dialog.parent = parent;
            }

            dialog.localScale = Vector3.one;
            dialog.localPosition = Vector3.zero;
            dialog.localRotation = Quaternion.identity;

            // ErrorDialog専用オブジェクトはparentを持たせない前提のル
            if (isErrorDialog == false)
            {
                // Layerを合わせる
                NGUITools.SetLayer(dialog.gameObject, parent.gameObject.layer);
            }
            // The prefab root must carry AlertDialog itself; GetComponent does not look in
            // children.
            AlertDialog alertDaialog = dialog.GetComponent<AlertDialog>();
            alertDaialog.isErrorDialog = isErrorDialog;
            return alertDaialog;
        }

        /// <summary>
        /// Fills in a freshly made dialog. The length of labels chooses the button group, so labels
        /// must not be null. A single wrapper handler is attached to every button; it runs the
        /// caller's callback and then closes the dialog. Image and sound overrides are applied only
        /// where the arrays have a usable entry.
        /// </summary>
        protected void Setup(string title, string description, string[] labels, string[] imageNames = null, System.Action<int> onClickButton = null, bool cancelable = true, Action onCancel = null, Action<bool> activateAction = null, Action<bool, float> playEffectAction = null, string[] seBankNames = null, string[] seNames = null)
        {
            this.SetTitle(title);
            this.SetDescription(description);
            this.cancelable = cancelable;
            this.onCancel = onCancel;
            this.activateAction = activateAction;
            this.playEffectAction = playEffectAction;
            // Exactly one group is active for one to three labels. For zero or more than three
            // labels no group is shown and no handler is attached.
            oneButton.gameObject.SetActive(labels.Length == 1);
            twoButtons.gameObject.SetActive(labels.Length == 2);
            threeButtons.gameObject.SetActive(labels.Length == 3);
            // The index comes from the clicked DialogButton. Close always follows the callback, so
            // callers never close the dialog themselves.
            Action<int> onClick = (int param) =>
            {
                if (onClickButton != null)
                {
                    onClickButton(param);
                }
                this.Close();
            };

            switch (labels.Length)
            {
                case 1:
                    DialogButton button1 = oneButton.gameObject.GetComponentsInChildren<DialogButton>(true)[0];
                    // The NGUI colour tags wrap the text in white; [-] ends the colour.
                    oneButton.gameObject.GetComponentsInChildren<UILabel>(true)[0].text = "[" + GameColor.Hex.White + "]" + labels[0] + "[-]";
                    button1.onClickHandler = onClick;
                    // A null image name keeps the prefab's sprite. MakePixelPerfect resizes the
                    // widget to the new sprite, and normalSprite keeps the hover and press states
                    // from reverting to the old one.
                    if (imageNames != null && imageNames.Length > 0 && imageNames[0] != null)
                    {
                        var image = button1.gameObject.GetComponent<UISprite>();
                        image.spriteName = imageNames[0];
                        image.MakePixelPerfect();
                        button1.gameObject.GetComponent<UIButton>().normalSprite = imageNames[0];
                    }
                    // A click sound is set only when both the bank and the sound name are
                    // non-empty.
                    if (seBankNames != null && seBankNames.Length > 0 && !string.IsNullOrEmpty(seBankNames[0]) && seNames != null && seNames.Length > 0 && !string.IsNullOrEmpty(seNames[0]))
                    {
                        var gameButton = button1.GetComponent<GameButton>();
                        gameButton.SeOnClickBank = seBankNames[0];
                        gameButton.SeOnClick = seNames[0];
                    }
                    break;

                case 2:
                    UIGrid twoButtonsGrid = twoButtons.gameObject.GetComponent<UIGrid>();
                    // Loops over every child of the grid, so each child must have a DialogButton
                    // and a UILabel under it.
                    for (int i = 0; i < twoButtonsGrid.transform.childCount; i++)
                    {
                        DialogButton button2 = twoButtonsGrid.transform.GetChild(i).gameObject.GetComponent<DialogButton>();
                        // Labels and images are indexed by buttonId, not by child order. For
                        // example, in OpenYesNo the child whose buttonId is 1 gets ButtonYes.
                        twoButtonsGrid.transform.GetChild(i).gameObject.GetComponentsInChildren<UILabel>(true)[0].text = "[" + GameColor.Hex.White + "]" + labels[button2.buttonId] + "[-]";
                        button2.onClickHandler = onClick;
                        if (imageNames != null && button2.buttonId < imageNames.Length && imageNames[button2.buttonId] != null)
                        {
                            var image = button2.gameObject.GetComponent<UISprite>();
                            image.spriteName = imageNames[button2.buttonId];
                            image.MakePixelPerfect();
                            button2.gameObject.GetComponent<UIButton>().normalSprite = imageNames[button2.buttonId];
                        }
                        // Sounds are indexed by child position i instead. This only matches
                        // buttonId when the grid children are in buttonId order.
                        if (seBankNames != null && seBankNames.Length > i && !string.IsNullOrEmpty(seBankNames[i])
                            && seNames != null && seNames.Length > i && !string.IsNullOrEmpty(seNames[i]))
                        {
                            var gameButton = button2.GetComponent<GameButton>();
                            gameButton.SeOnClickBank = seBankNames[i];
                            gameButton.SeOnClick = seNames[i];
                        }
                    }
                    break;

                case 3:
                    UIGrid threeButtonsGrid = threeButtons.gameObject.GetComponent<UIGrid>();
                    // Same as the two-button case: text and sprite by buttonId, sound by child
                    // position.
                    for (int i = 0; i < threeButtonsGrid.transform.childCount; i++)
                    {
                        DialogButton button3 = threeButtonsGrid.transform.GetChild(i).gameObject.GetComponent<DialogButton>();
                        threeButtonsGrid.transform.GetChild(i).gameObject.GetComponentsInChildren<UILabel>(true)[0].text = "[" + GameColor.Hex.White + "]" + labels[button3.buttonId] + "[-]";
                        button3.onClickHandler = onClick;
                        if (imageNames != null && button3.buttonId < imageNames.Length && imageNames[button3.buttonId] != null)
                        {
                            var image = button3.gameObject.GetComponent<UISprite>();
                            image.spriteName = imageNames[button3.buttonId];
                            image.MakePixelPerfect();
                            button3.gameObject.GetComponent<UIButton>().normalSprite = imageNames[button3.buttonId];
                        }
                        if (seBankNames != null && seBankNames.Length > i && !string.IsNullOrEmpty(seBankNames[i])
                            && seNames != null && seNames.Length > i && !string.IsNullOrEmpty(seNames[i]))
                        {
                            var gameButton = button3.GetComponent<GameButton>();
                            gameButton.SeOnClickBank = seBankNames[i];
                            gameButton.SeOnClick = seNames[i];
                        }
                    }
                    break;
            }

            // The dialog is left inactive; it becomes visible only when Open runs, either directly
            // or through AlertDialogManager.
            base.gameObject.SetActive(false);
        }

        /// <summary>
        /// Sets the title.
        /// </summary>
        /// <param name="title">Title.</param>
        public void SetTitle(string title)
        {
            this.titleLabel.text = title;

            // An empty or null title collapses the label to a 2-pixel line with a 2-point font and
            // hides the title background.
            if (string.IsNullOrEmpty(title))
            {
                titleLabel.topAnchor.absolute = titleLabel.bottomAnchor.absolute + 2;
                titleLabel.fontSize = 2;
                titleBackground.SetActive(false);
            }
            else
            {
                // The label height becomes its current font size above the bottom anchor. If an
                // earlier empty title set the font size to 2, that value is used here.
                this.titleLabel.topAnchor.absolute = titleLabel.bottomAnchor.absolute + titleLabel.fontSize;
                titleBackground.SetActive(true);
            }
        }

        /// <summary>
        /// Sets the description.
        /// </summary>
        /// <param name="description">Description.</param>
        public void SetDescription(string description)
        {
            this.descriptionLabel.text = description;
        }

        public override void Back()
        {
            // A non-cancelable dialog swallows Back completely, so the base class never sees it.
            if (this.cancelable)
            {
                base.Back();
            }
        }

        public override void Cancel()
        {
            if (this.cancelable)
            {
                base.Cancel();
            }
        }

        protected override void OnCancel()
        {
            // The base handling runs first, then the caller's cancel callback.
            base.OnCancel();
            if (this.onCancel != null)
            {
                this.onCancel();
            }
        }

        protected override void PrepareOpen()
        {
            // Runs before the base prepares the open, so the caller can react before anything is
            // shown.
            if (this.activateAction != null)
            {
                this.activateAction(true);
            }

            base.PrepareOpen();

            // Caches the panel on first open if it was not assigned in the inspector;
            // InternalRefreshPanel needs it.
            if (panel == null)
            {
                panel = this.GetComponent<UIPanel>();
            }
            UIMisc.ToForefront(base.gameObject, false);

            // Error dialogs lock input to themselves; the cameras disabled here are restored in
            // OnClose.
            if (this.isErrorDialog == true)
            {
                this.DisableOtherUICamera();
            }
        }

        protected override void OpenEffect(Action callback)
        {
            if (this.playEffectAction != null)
            {
                this.playEffectAction(true, this.OpenDialogAnimationClip.length);
            }

            base.OpenEffect(callback);

            // Starts after the base effect so the panel keeps being redrawn while the open
            // animation plays.
            StartCoroutine(InternalRefreshPanel());
        }

        protected override void CloseEffect(Action callback)
        {
            if (this.playEffectAction != null)
            {
                this.playEffectAction(false, this.OpenDialogAnimationClip.length);
            }

            base.CloseEffect(callback);

            // StartCoroutine cannot run on an inactive object, so the refresh is skipped if the
            // close has already deactivated it.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(InternalRefreshPanel());
            }
        }

        protected override void OnClose()
        {
            // Mirrors PrepareOpen: the caller is told about the close before the base close logic
            // runs.
            if (this.activateAction != null)
            {
                this.activateAction(false);
            }

            base.OnClose();

            // The cameras are restored before the manager is told, so the next queued error dialog
            // disables them again from a consistent state.
            if (this.isErrorDialog == true)
            {
                this.RestoreOtherUICamera();
                AlertDialogManager.DequeueDialog(this);
            }
        }

        private IEnumerator InternalRefreshPanel()
        {
            // Invalidates once, waits a frame so the animation can start, then invalidates every
            // frame while the Animation plays, and once more after it stops so the final pose is
            // drawn.
            panel.Invalidate(true);
            yield return null;
            while (this.GetComponent<Animation>().isPlaying)
            {
                panel.Invalidate(true);
                yield return null;
            }
            panel.Invalidate(true);
        }

        /// <summary>
        /// Sets the title and the description to the same colour.
        /// </summary>
        public void SetTextBaseColor(UnityEngine.Color color)
        {
            titleLabel.color = color;
            descriptionLabel.color = color;
        }

        // エラーダイアログ以外のNGUICameraを　無効にして操作ロックをする.
        private Queue<UICamera> camQueue = new Queue<UICamera>();
        private void DisableOtherUICamera()
        {
            UICamera[] cams = UICamera.AllUICameraList;
            foreach (UICamera cam in cams)
            {
                // Only a camera whose direct parent is this dialog's transform is left on; every
                // other UICamera, including those of other dialogs, is disabled.
                if (cam.gameObject.transform.parent != this.transform) // 親に自分が入ってない 他のNGUICamera(Dialog)だったら
                {
                    camQueue.Enqueue(cam);
                    cam.enabled = false;
                }
            }
        }

        private void RestoreOtherUICamera()
        {
            // Empties the queue. A camera destroyed in the meantime is null and is skipped.
            while (camQueue.Count > 0)
            {
                UICamera pop = camQueue.Dequeue();
                if (pop != null)
                {
                    pop.enabled = true;
                }
            }

            // 自分のカメラは無効にする.
            UICamera own = this.GetComponentInChildren<UICamera>();
            // After the other cameras come back, this dialog's own camera is disabled so it no
            // longer takes input.
            if (own != null)
            {
                own.enabled = false;
            }
        }

        /// <summary>
        /// Error dialogs live outside the scene hierarchy, so they are hidden by hand during scene
        /// switches.
        /// </summary>
        void Update()
        {
            // ErrorDialogだった場合、FadeOut中はDialogのalphaを0f、FadeOut終了後はalphaを1fにする
            if (this.IsErrorDialog == true)
            {
                UIPanel errorDialogPanel = this.GetComponent<UIPanel>();
                // Example: with alpha 1 while a switch starts, alpha drops to 0 and stays there on
                // later frames until the switch ends.
                if (errorDialogPanel.alpha > 0f)
                {
                    if (SceneSwitchManager.IsSceneSwitching == true)
                    {
                        errorDialogPanel.alpha = 0f;
                    }
                }
                // Once no switch is running, any alpha of exactly 0 is reset to 1. That includes a
                // dialog set to 0 for some other reason.
                if (errorDialogPanel.alpha == 0f)
                {
                    if (SceneSwitchManager.IsSceneSwitching == false)
                    {
                        errorDialogPanel.alpha = 1f;
                    }
                }
            }
        }
    }
}
