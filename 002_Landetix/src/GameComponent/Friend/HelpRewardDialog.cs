/*
 * Fills a help reward dialog. Six labels show the rewards from friends and non-friends, the money
 * per friend and per non-friend helper, and how many of each kind helped. The back button is wired
 * to Close, and both the dialog and the button root start nearly transparent at 0.01 alpha.
 */
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Library.Resource;
using UnityEngine;

namespace Landetix.GameComponent.Friend
{
	/// <summary>
	/// ヘルプ報酬ダイアログです。
	/// </summary>
	public class HelpRewardDialog : GameDialogBase
	{
        #region MemberVariables
        [SerializeField] private UILabel rewardFromFriendLabel;
        [SerializeField] private UILabel rewardFromNonFriendLabel;
        [SerializeField] private UILabel moneyPerFriendLabel;
        [SerializeField] private UILabel moneyPerNonFriendLabel;
        [SerializeField] private UILabel helpedFriendLabel;
        [SerializeField] private UILabel helpedNonFriendLabel;
        [SerializeField] private UIButton goBackButton;
        [SerializeField] private UIWidget dialogWidget;
        [SerializeField] private UIWidget goBackButtonRootWidget;
        #endregion


        #region Public Methods

        public void Initialize(int rewardFromFriend, int rewardFromNonFriend, int moneyPerFriend, int moneyPerNonFriend, uint helpedFriend, uint helpedNonFriend)
        {
            // Amounts are signed ints and helper counts are uints. Each is shown with its plain
            // ToString, so no digit grouping is added and a negative amount shows a minus sign.
            rewardFromFriendLabel.text = rewardFromFriend.ToString();
            rewardFromNonFriendLabel.text = rewardFromNonFriend.ToString();
            moneyPerFriendLabel.text = moneyPerFriend.ToString();
            moneyPerNonFriendLabel.text = moneyPerNonFriend.ToString();
            helpedFriendLabel.text = helpedFriend.ToString();
            helpedNonFriendLabel.text = helpedNonFriend.ToString();
            // Each call adds another click delegate to the button's list rather than replacing it.
            goBackButton.onClick.Add(new EventDelegate(() => Close()));

            // Both widgets are set to 0.01, not 0, on every Initialize call.
            dialogWidget.alpha = 0.01F;
            goBackButtonRootWidget.alpha = 0.01F;
        }
        #endregion
    }
}
