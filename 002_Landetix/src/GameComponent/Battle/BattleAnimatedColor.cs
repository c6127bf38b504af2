/*
 * Each LateUpdate copies the serialized mAnimatedColor into one named color property of the
 * renderer's material, RGB and alpha each only when its flag is set. In play mode it works on the
 * renderer's own material instance and passes that material to a BattleCutInFont on the same
 * object. In the editor it edits the shared material, which every renderer using that asset sees.
 */
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
    // MaterialのColorPropertyをマテリアルアニメーションさせる事ができるコンポーネント

    [ExecuteInEditMode]
    [RequireComponent(typeof(Renderer))]
    public class BattleAnimatedColor : MonoBehaviour
    {
        [SerializeField]
        public Color mAnimatedColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

        [SerializeField]
        public string ColorPropertyName = "_MainColor";

        [SerializeField]
        public bool isApplyRGB = true;

        [SerializeField]
        public bool isApplyAlpha = true;
        
        
        private void LateUpdate()
        {
            // The current value is read first so that channels whose flag is off keep what the
            // material already holds.
            Color color = Application.isPlaying ? 
                GetComponent<Renderer>().material.GetColor(ColorPropertyName) :
                GetComponent<Renderer>().sharedMaterial.GetColor(ColorPropertyName);
            
            if(isApplyRGB)
            {
                color.r = mAnimatedColor.r;
                color.g = mAnimatedColor.g;
                color.b = mAnimatedColor.b;
            }

            if(isApplyAlpha)
            {
                color.a = mAnimatedColor.a;
            }
            
            if(Application.isPlaying)
            {
                GetComponent<Renderer>().material.SetColor(ColorPropertyName, color);
                
                // ダメージ文字が再生中にComponentが追加されてもOutLineMaterialの更新が効かないので
                //同名関数を用意して呼んでもらう
                var battleCutInFont = GetComponent<Battle.BattleCutInFont>();
                
                if(battleCutInFont != null)
                {
                    battleCutInFont.UpdateOutLineMaterial(GetComponent<Renderer>().material);
                }
            }
            else
            {
                GetComponent<Renderer>().sharedMaterial.SetColor(ColorPropertyName, color);
            }
        }
    }
}
