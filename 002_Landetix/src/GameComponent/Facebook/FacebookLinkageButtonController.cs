/*
 * Shows either the Facebook link button or the linked button, and reopens the account-linkage flow
 * when the link button is clicked. Initialize stores four optional hooks and sets the buttons from
 * the stored linkage status. OnClickLinkButton passes those hooks to the
 * AccountLinkageFlowController required on the same object and refreshes the buttons from the
 * Facebook result it reports back.
 */
namespace Landetix.GameComponent.Facebook
{
    using TeldaRel.Transaction;
    using Landetix.Dao.ImmutableDao;
    using Landetix.GameComponent.AccountLinkage;
    using Landetix.GameComponent.Common;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    [RequireComponent(typeof(AccountLinkageFlowController))]
    public class FacebookLinkageButtonController : GameBehaviour
    {
        [SerializeField]
        private GameObject FacebookLinkedButton;
        [SerializeField]
        private GameObject FacebookLinkButton;
        private Action<Action> beforeGetLinkageAction;
        private Action<Action> afterGetLinkageAction;
        private Action<Action> beforeOpenDialogAction;
        private Action<Action> afterCloseDialogAction;
        private bool isLinked;

        /// <summary>
        /// Throws when the stored UserFacebookLinkageStatus has no entries, and reads only the
        /// first entry's flag. The hooks default to null and are passed on unchanged.
        /// </summary>
        public void Initialize(Action<Action> beforeGetLinkageAction = null, Action<Action> afterGetLinkageAction = null, Action<Action> beforeOpenDialogAction = null, Action<Action> afterCloseDialogAction = null)
        {
            this.beforeGetLinkageAction = beforeGetLinkageAction;
            this.afterGetLinkageAction = afterGetLinkageAction;
            this.beforeOpenDialogAction = beforeOpenDialogAction;
            this.afterCloseDialogAction = afterCloseDialogAction;
            UserFacebookLinkageStatus linkageStatus = (UserFacebookLinkageStatus)HeapManager.Get(typeof(UserFacebookLinkageStatus).ToString());
            List<UserFacebookLinkageStatusEntry> entries = linkageStatus.Entries<UserFacebookLinkageStatusEntry>();
            if (entries.Count == 0) {
                throw new Exception("facebook linkage status is invalid");
            }
            this.isLinked = entries[0].FacebookLinkage;
            this.SetupLinkageButton(this.isLinked);
        }

        public void OnClickLinkButton()
        {
            // The first callback receives the Facebook and Twitter results and keeps only the
            // Facebook flag. The second callback switches to the title scene.
            base.GetComponent<AccountLinkageFlowController>().Open(this.beforeGetLinkageAction, this.afterGetLinkageAction, this.beforeOpenDialogAction, (bool isLinkedFacebook, bool isLinkedTwitter) => {
                this.isLinked = isLinkedFacebook;
                this.SetupLinkageButton(this.isLinked);
            }, () => {
                SceneSwitcher.SwitchScene(Scenes.Title, null, string.Empty);
            }, this.afterCloseDialogAction, false);
        }

        /// <summary>
        /// Exactly one of the two buttons is active after each call.
        /// </summary>
        private void SetupLinkageButton(bool isLinked)
        {
            if (isLinked) {
                this.FacebookLinkButton.SetActive(false);
                this.FacebookLinkedButton.SetActive(true);
            }
            else {
                this.FacebookLinkButton.SetActive(true);
                this.FacebookLinkedButton.SetActive(false);
            }
        }

        private void Start()
        {
        }

        private void Update()
        {
        }
    }
}
