/*
 * Creates the crystal-shortage dialog from a serialized prefab as an NGUI child of the given
 * parent, and keeps the YesNoDialogController found on the new root so DisposeGemLackDialog can
 * later destroy that dialog. Only the most recently built dialog is remembered, because building
 * again replaces the stored reference.
 */
using TeldaRel;
using Landetix.GameComponent.Common;
using UnityEngine;

namespace Landetix.GameComponent.WorldMap.Dialog
{
    //ダイアログを作成する
    public class DialogFactory : GameBehaviour
    {
        /// <summary>
        /// クリスタルが足りない時のダイアログのプリファブ
        /// </summary>
        [SerializeField]
        private GameObject gemLackDialogPrefab;

        //生成したダイアログを格納する

        private YesNoDialogController yesNoDialogController;

        /// <summary>
        /// クリスタルが足りないダイアログを作成
        /// </summary>
        /// <param name="parent">親ゲームオブジェクト</param>
        /// <returns>作成されたクリスタルが足りないダイアログのYesNoDialogController</returns>
        public YesNoDialogController BuildGemLackDialog(GameObject parent)
        {
            GameObject root = NGUITools.AddChild(parent, this.gemLackDialogPrefab);

            this.yesNoDialogController = root.GetComponent<YesNoDialogController>();

            return this.yesNoDialogController;
        }

        /// <summary>
        /// クリスタルが足りないダイアログを削除
        /// </summary>
        public void DisposeGemLackDialog()
        {
            // Destroys the whole dialog object, not just the controller component.
            Destroy(this.yesNoDialogController.gameObject);
        }


        private void Start()
        {

        }

        private void Update()
        {

        }
    }
}
