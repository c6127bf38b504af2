/*
 * Serializable settings holders with no logic: CutInParam groups a cut-in's background colour,
 * particle names, camera shake and name placement, while CutInCharaNameBGLayoutParam sets the name
 * background's scaling bounds.
 */
using UnityEngine;

using Landetix.GameComponent;

using Landetix.Model.Battle;

namespace Landetix.GameComponent.Battle
{
    /// <summary>
    /// カットイン演出のパラメータ
    /// </summary>
    [System.Serializable]
    public class CutInParam
    {
        public enum Alignment
        {
            left,
            center,
            right,
        }


        public Color bgColor;

        public string inkParticleName;

        public string elementParticleName;

        public CameraShakeParam camShakeParam;

        public Vector3 charaNameLocalPos;

        public Vector3 charaNameLocalScale;

        public Alignment charaNameAlign;
    }

    [System.Serializable]
    public class CutInCharaNameBGLayoutParam
    {
        /// <summary>
        /// The defaults pair length 1 with scale (2.0, 0.9) and length 6 with (6.0, 1.0). Readers
        /// of these values decide how to apply them.
        /// </summary>
        public int minLength = 1;
        public float minScaleX = 2.0f;
        public float minScaleY = 0.9f;

        public int maxLength = 6;
        public float maxScaleX = 6.0f;
        public float maxScaleY = 1.0f;

        public float posXOffset = -0.2f;
    }
}
