/*
 * Shows a new badge widget only while the inventory utility reports the character as new. Start
 * hides the widget when Initialize has not supplied a model yet, so an uninitialized badge stays
 * invisible.
 */
using Landetix.Model.Character;
using Landetix.Model.Inventory;
using Landetix.Model.Item;
using UnityEngine;

namespace Landetix.GameComponent.CharacterDetail
{
    public class CharacterNewController : GameBehaviour {

        private CharacterModel characterModel;

        // Use this for initialization
        void Start() {
            if (characterModel == null)
            {
                UIWidget widget = GetComponent<UIWidget>();
                widget.alpha = 0;
                widget.enabled = false;
            }
        }

        // Update is called once per frame
        void Update() {

        }

        /// <summary>
        /// 新着詳細表示
        /// </summary>
        /// <param name="cm"></param>
        public void Initialize(CharacterModel cm)
        {
            characterModel = cm;
            var widget = GetComponent<UIWidget>();

            // The check uses the Character inventory type and the model's character ID.
            bool bIsNew = UserItemCollectionModelUtility.IsNew(InventoryItemType.Character, cm.CharacterID);

            // Enabled and alpha are set together, so a shown badge is fully opaque and a hidden
            // one is both disabled and transparent.
            if (bIsNew)
            {
                widget.enabled = true;
                widget.alpha = 1.0f;
            }
            else
            {
                widget.enabled = false;
                widget.alpha = 0.0f;
            }
        }
    }
}
