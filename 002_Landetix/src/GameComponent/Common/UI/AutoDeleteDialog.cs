/*
 * A timed message dialog that closes and destroys itself. SpawnCustomURLDialog loads the prefab
 * from Resources, adds it under the given parent, keeps it across scene loads, and then calls
 * Initialize before Open. Initialize hooks the dialog's open and close events: opening starts a
 * timer that closes the dialog after aliveTime seconds, and closing marks the dialog as no longer
 * alive and destroys parentObject.
 */
using System;
using UnityEngine;
using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.Common.UI
{
    /// <summary>
    /// 汎用アラートダイアログ.
    /// </summary>
    [RequireComponent(typeof(UIPanel))]
    public class AutoDeleteDialog : GameDialogBase, ISpawnDialog
    {
        [SerializeField]
        private GameObject parentObject;
        [SerializeField]
        private UILabel titleLabel;
        [SerializeField]
        private UILabel descriptionLabel;
        /// <summary>
        /// True from Initialize until the close event fires; exposed through ISpawnDialog.
        /// </summary>
        private bool isAlive;

        public bool IsAlive { get { return isAlive; } }

        private const string customURLprefabName = "Prefabs/Common/CustomURLDialog";

        [SerializeField]
        float aliveTime = 3f;

        public void Initialize(string title, string description, float aliveTime)
        {
            titleLabel.text = title;
            descriptionLabel.text = description;

            // The timer starts when the dialog is opened, not when it is initialized, so the
            // visible time does not include the open setup.
            OnDialogOpened = () =>
            {
                StartCoroutine(AutoDeleteIter(aliveTime));
            };

            OnDialogClosed = () =>
            {
                isAlive = false;
                // Destroys the assigned parentObject, which takes this dialog with it if the
                // dialog sits inside that object.
                UnityEngine.Object.Destroy(parentObject);
            };
            isAlive = true;
        }

        /// <summary>
        ///  Lifeステータスの監視
        /// </summary>
        protected System.Collections.IEnumerator AutoDeleteIter(float aliveTime)
        {
            // Example: with aliveTime 3, Close runs three seconds after the dialog opened.
            yield return new UnityEngine.WaitForSeconds(aliveTime);
            Close();
        }

        public static ISpawnDialog SpawnCustomURLDialog(Transform parent, string title, string description, float aliveTime)
        {
            string prefabName = customURLprefabName;
            GameObject customURLprefab = Resources.Load(prefabName) as GameObject;
            // parent must not be null because its gameObject is used here. The dialog component
            // may sit on a child of the prefab root, which is why GetComponentInChildren is used
            // below.
            GameObject _obj = NGUITools.AddChild(parent.gameObject, customURLprefab);
            UnityEngine.Object.DontDestroyOnLoad(_obj);
            AutoDeleteDialog dialog = _obj.GetComponentInChildren<AutoDeleteDialog>();
            // Initialize must come before Open so the open hook that starts the timer is already
            // in place.
            dialog.Initialize(title, description, aliveTime);
            dialog.Open();

            return dialog;
        }
    }
}
