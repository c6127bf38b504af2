/*
 * Builds a scrollable list with one cell for each user message master entry, sorted by Order. Each
 * time centering on a child finishes, it raises OnMessageSelected with the centered cell's ID. On
 * its first Update it centers the list on the user's current message, or on the first row if that
 * message is not in the list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TeldaRel.Transaction;
using Landetix;

using Landetix.Dao.MasterData;
using Landetix.Model;
using Landetix.Dao.PlayerData;

namespace Landetix.GameComponent.City
{
    /// <summary>
    /// ユーザーメッセージを選択するコンポーネントです。
    /// </summary>
    public class UserProfileMessageSelector : GameBehaviour
    {
        #region インスペクター
        [SerializeField]
        private UserProfileMessageListCell messageCellPrefab = null;

        [SerializeField]
        private UIScrollView scrollView = null;

        [SerializeField]
        private UIGrid grid = null;
        #endregion

        #region プライベートフィールド
        private UICenterOnChild listCenterOnChild;
        /// <summary>
        /// Ensures ScrollToUserMessage runs once, on the first Update after Awake has built and
        /// positioned the list.
        /// </summary>
        private bool firstUpdate = true;

        private UserModel userModel;

        private List<UserMessageMasterEntry> userMessageList;
        #endregion

        #region イベント
        /// <summary>
        /// メッセージが選択されたときのイベント
        /// </summary>
        public event System.Action<uint> OnMessageSelected = delegate { };
        #endregion

        #region ユニティコールバック
        /// <summary>
        /// Awakeメソッドです。
        /// </summary>
        public void Awake()
        {
            userModel = ModelFacade.Get<UserModel>();

            listCenterOnChild = grid.GetComponent<UICenterOnChild>();
            // Runs whenever UICenterOnChild finishes centering on a child. The centered object's
            // cell component supplies the ID that is reported to subscribers.
            listCenterOnChild.onFinished = () =>
                {
                    if (OnMessageSelected != null)
                    {
                        uint id = listCenterOnChild.centeredObject.GetComponent<UserProfileMessageListCell>().ID;
                        OnMessageSelected(id);
                    }
                };

            RefreshMessageList();
        }
        #endregion

        #region メッセージリスト関連
        /// <summary>
        /// メッセージリストを再描画します。
        /// </summary>
        public void RefreshMessageList()
        {
            var userMessageMaster = (UserMessageMaster)HeapManager.Get(typeof(UserMessageMaster).ToString());
            userMessageList = userMessageMaster.Entries<UserMessageMasterEntry>();
            // Sorts ascending by Order. OrderBy is stable, so entries with the same Order keep the
            // order they have in the master data.
            userMessageList = userMessageList.OrderBy(o => o.Order).ToList();

            var gridTrans = grid.transform;

            foreach (var messageEntry in userMessageList)
            {
                var cell = Instantiate<UserProfileMessageListCell>(messageCellPrefab);

                var trans = cell.transform;
                // Each cell is parented to the grid and reset to the grid's layer and unit scale,
                // so the grid can lay it out and the same camera draws it.
                trans.parent = gridTrans;
                trans.position = Vector3.zero;
                trans.rotation = Quaternion.identity;
                trans.localScale = Vector3.one;
                NGUITools.SetLayer(trans.gameObject, gridTrans.gameObject.layer);

                cell.Initialize(messageEntry.ID, messageEntry.Message);
            }

            // The grid lays out the cells first, and only then does the scroll view reset to its
            // starting position over that layout.
            grid.Reposition();
            scrollView.ResetPosition();
        }

        /// <summary>
        /// ユーザーメッセージのスクロール位置を変更します。
        /// </summary>
        public void ScrollToUserMessage()
        {
            // The index in the sorted message list is used as the index into the grid's child
            // list. If the user's message ID is not found, FindIndex returns -1 and the first row
            // is used instead.
            int index = userMessageList.FindIndex(o => o.ID == userModel.MessageID);

            if (index == -1)
            {
                index = 0;
            }

            listCenterOnChild.CenterOn(grid.GetChildList()[index]);
        }

        /// <summary>
        /// Updateメソッドです。
        /// </summary>
        public void Update()
        {
            if (firstUpdate)
            {
                firstUpdate = false;
                ScrollToUserMessage();
            }
        }
        #endregion
    }

}
