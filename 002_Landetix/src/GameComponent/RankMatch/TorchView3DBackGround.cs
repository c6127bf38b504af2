/*
 * Builds the torch view's background as a weather cross-fade material: Initialize loads one
 * texture per RmcFeverState value, adds an Rmc3DCrossFadeWeatherMaterial component initialized
 * with them, and exposes it through weatherMaterial.
 */
using System.Collections.Generic;
using UnityEngine;
using Landetix.Model.RankMatch;

namespace Landetix.GameComponent.RankMatch
{
    public class TorchView3DBackGround : GameBehaviour
    {
        /// <summary>
        /// Tint given to the Fever texture: 35% grey at half alpha.
        /// </summary>
        private static readonly Color StormMaterialColor = new Color(0.35f, 0.35f, 0.35f, 0.5f);
        
        public Rmc3DCrossFadeWeatherMaterial weatherMaterial { get; private set; }
        
        public void Initialize()
        {
            List<Rmc3DWeatherTexture> weatherTex = LoadBGTexture();
            InitBGRenderer(weatherTex);
        }
        
        private void InitBGRenderer(List<Rmc3DWeatherTexture> weatherTex)
        {
            Rmc3DCrossFadeWeatherMaterial material = gameObject.AddComponent<Rmc3DCrossFadeWeatherMaterial>();
            material.Initialize(weatherTex);
            material.SetMaterialColor(RmcFeverState.Fever, StormMaterialColor);
            
            weatherMaterial = material;
        }
        
        private List<Rmc3DWeatherTexture> LoadBGTexture()
        {
            List<Rmc3DWeatherTexture> weatherTexList = new List<Rmc3DWeatherTexture>();
            // Enum.GetValues yields every declared state, so each one gets an entry and its own
            // texture load.
            foreach (RmcFeverState feverState in System.Enum.GetValues(typeof(RmcFeverState)))
            {
                Texture2D tex = TorchView3DBackGroundTextureLoader.Load(feverState);
                weatherTexList.Add(new Rmc3DWeatherTexture(feverState, tex));
            }
            return weatherTexList;
        }
    }
}
