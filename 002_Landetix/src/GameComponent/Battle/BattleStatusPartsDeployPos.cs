/*
 * Marks one deployment position on a set of slot sprites. SetPos first gives every slot the sprite
 * name from the entry whose pos is negative. It then gives the slot whose pos matches the request
 * the matching entry's name. ClearPos leaves every slot on that negative entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
    public class BattleStatusPartsDeployPos : GameBehaviour
    {
        /// <summary>
        /// Each slot's pos is matched against the requested position, and a name entry with a
        /// negative pos supplies the sprite for empty slots.
        /// </summary>
        [Serializable]
        class DeployPosSprite {
            public UISprite sprite;

            // 紐づいているキャラ番号、これがマイナスならまだ登録されていない
            public int pos = -1;
        }
        [SerializeField]
        List<DeployPosSprite> deployPosSprites = new List<DeployPosSprite>();

        [Serializable]
        class DeploySpriteName {
            public string spriteName;

            public int pos = -1;
        }
        [SerializeField]
        List<DeploySpriteName> deploySpriteName = new List<DeploySpriteName>();

        public void ClearPos() {
            SetPos(-1);
        }
        public void SetPos(int pos) {
            // Find takes the first entry with a negative pos, so only one such entry is ever used.
            var noneSpriteName = deploySpriteName.Find(x => {
                return x.pos < 0;
            });
            if (noneSpriteName == null) {
                Debug.LogError("failed to find none deploy sprite");
            }

            if (noneSpriteName != null) {
                // 全部なしスプライトに変えてしまう
                foreach (var target in deployPosSprites) {
                    SetSprite(target, noneSpriteName);
                }
            }

            // 対応する名前のスプライトが見つかったとき、そのスプライトを指定する。
            if (pos >= 0) {
                // For example, SetPos(2) applies the name entry with pos 2 to the slot with pos 2.
                // If either one is missing, an error is logged and every slot stays on the empty
                // sprite.
                var src = deploySpriteName.Find(x => x.pos == pos);
                var dst = deployPosSprites.Find(x => x.pos == pos);
                if (src == null) {
                    Debug.LogError("failed to find deploy pos src sprite [" + pos + "]");
                }
                if (dst == null) {
                    Debug.LogError("failed to find deploy pos dst sprite [" + pos + "]");
                }

                if (src != null && dst != null) {
                    SetSprite(dst, src);
                }
            }
        }

        // spriteをDstに適用
        void SetSprite(DeployPosSprite target, DeploySpriteName src) {
            // After the name changes, the sprite is resized to the atlas entry's pixel size. If
            // the atlas lacks that name, the old size stays.
            target.sprite.spriteName = src.spriteName;

            // atlasからspriteデータ読んで width, heightもとめてあげる
            UISpriteData spData = target.sprite.atlas.GetSprite(src.spriteName);
            if (spData != null) {
                target.sprite.width = spData.width;
                target.sprite.height = spData.height;
            }
        }

    }

}
