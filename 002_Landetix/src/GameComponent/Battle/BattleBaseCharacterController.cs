/*
 * A battle version of the base character controller that loads character textures by path from the
 * shared cached resource manager. Both unload hooks are empty, so textures fetched here are not
 * released by this controller.
 */
using TeldaRel;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Character.Controller;
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
    /// <summary>
    /// ベースとなるキャラクターコントローラーのクラスです。
    /// </summary>
    public class BattleBaseCharacterController : BaseCharacterController
    {
        #region キャラ

        /// <summary>
        /// テクスチャ取得
        /// </summary>
        /// <param name="path">パス</param>
        protected override Texture LoadTextureFromAssetBundle(string path)
        {
            // Returns whatever the resource cache holds for the path as a Texture2D, which fits
            // the Texture return type.
            return Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D>(path);
        }

        /// <summary>
        /// テクスチャアンロード
        /// </summary>
        protected override void UnloadTextures() { }

        /// <summary>
        /// 影用のテクスチャアンロード
        /// </summary>
        protected override void UnloadShadowTextures() { }

        #endregion
    }
}
