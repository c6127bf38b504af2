/*
 * Adapts the shared city information bar in the HUD footer for PvP use: Initialize swaps its
 * background atlas for the PvP atlas, and the other methods forward content, show and hide calls
 * to it.
 */
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Hud;
using Landetix.Model;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpInformationBarController : GameBehaviour
    {
        [SerializeField]
        private UIAtlas pvpAtlas = null;

        private CityInformationBar cityInformationBar = null;

        /// <summary>
        /// Searches the footer's children, including inactive ones, takes the first bar found and
        /// caches it. An empty result throws instead of returning null.
        /// </summary>
        private CityInformationBar CityInformationBar
        {
            get 
            {
                if (null == cityInformationBar)
                {
                    CityInformationBar[] items = HudManager.Footer.gameObject.GetComponentsInChildren<CityInformationBar>(true);
                    if (0 == items.Length)
                    {
                        throw new System.Exception("Could not find any CityInformationBar!");
                    }
                    cityInformationBar = items[0];
                }
                return cityInformationBar;
            }
        }

        public void Initialize()
        {
            this.CityInformationBar.ChangeBackgroundAtlas(this.pvpAtlas);
        }

        public void AddContent(int priority, IInformationBarContent content)
        {
            this.CityInformationBar.AddContent(priority, content);
        }

        public void Show()
        {
            this.CityInformationBar.Show();
        }

        public void Hide(bool immediagely = false)
        {
            this.CityInformationBar.Hide(immediagely);
        }
    }
}
