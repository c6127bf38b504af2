/*
 * Unity component that shows a loot count on a UILabel found on this object or its children, set
 * to zero by Initialize.
 */
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller
{
    public class UILootController : MonoBehaviour
    {
        public int LootType;
        UILabel numberLabel;
        static System.Action idw;
        /// <summary>
        /// Starts with an empty handler so OnDestroy can invoke it without a null check.
        /// </summary>
        event System.Action destroy = () => { };

        void Start()
        {

        }

        void Update()
        {

        }

        public void Initialize()
        {
            numberLabel = GetComponentInChildren<UILabel>();
            UpdateNumberLabel(0);
        }

        void OnDestroy()
        {
            destroy();
        }

        /// <summary>
        /// Initialize must run first, since numberLabel is unset until then.
        /// </summary>
        public void UpdateNumberLabel(uint num)
        {
            numberLabel.text = num.ToString();
        }
    }
}
