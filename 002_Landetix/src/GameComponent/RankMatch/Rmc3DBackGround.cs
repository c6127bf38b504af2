using System.Collections.Generic;
using UnityEngine;
using Landetix.Model.RankMatch;

namespace Landetix.GameComponent.RankMatch
{
    /// <summary>
    /// Background of the rank match 3D scene; like TorchView3DBackGround it builds one cross-fade
    /// material holding a texture for every weather state, here from the textures of the
    /// background chosen by index.
    /// </summary>
    public class Rmc3DBackGround : GameBehaviour
    {
        private static readonly Color StormMaterialColor = new Color(0.35f, 0.35f, 0.35f, 0.5f);
        private static readonly string texturePathFormat = "Textures/RankMatch/Rmc3D/BackGround/bg_{0:D2}_{1}";

        public Rmc3DCrossFadeWeatherMaterial weatherMaterial { get; private set; }

        public void Initialize(int backGroundIndex)
        {
            List<Rmc3DWeatherTexture> weatherTex = new List<Rmc3DWeatherTexture>();
            foreach (RmcFeverState feverState in System.Enum.GetValues(typeof(RmcFeverState)))
            {
                string path = string.Format(texturePathFormat, backGroundIndex, Rmc3DWeatherData.Suffix(feverState));
                Texture2D tex = Rmc3DUtil.Load(Rmc3DUtil.LoadMode.FromResources, path, ".png", string.Empty) as Texture2D;
                weatherTex.Add(new Rmc3DWeatherTexture(feverState, tex));
            }
            Rmc3DCrossFadeWeatherMaterial material = gameObject.AddComponent<Rmc3DCrossFadeWeatherMaterial>();
            material.Initialize(weatherTex);
            material.SetMaterialColor(RmcFeverState.Fever, StormMaterialColor);
            weatherMaterial = material;
        }
    }
}
