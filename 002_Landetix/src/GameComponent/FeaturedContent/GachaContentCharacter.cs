/*
 * Concrete character part that fills the stills from the entry's TextureID. It fetches a base
 * texture and a mask texture from the cached resource manager and passes both, with an offset, to
 * SetCharaTexture.
 */
using UnityEngine;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Library.Resource;
using Landetix.Model.Character;

namespace Landetix.GameComponent.FeaturedContent
{
    public class GachaContentCharacter : GachaContentCharacterBase
    {
        protected override void SetContentAdditional(CharacterModel characterModel)
        {
            // テクスチャをリソースから取得
            Texture       texture         = TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture>(Path.FeaturedContent.CharacterTexturePath(GachaContentMasterEntry.TextureID));
            Texture       textureMask         = TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture>(Path.FeaturedContent.CharacterTextureMaskPath(GachaContentMasterEntry.TextureID));
            // X is negated and Y is kept, so OffsetPosX 30 and OffsetPosY 10 give (-30, 10).
            Vector2       offset          = new Vector2((float)-GachaContentMasterEntry.OffsetPosX, GachaContentMasterEntry.OffsetPosY);
            SetCharaTexture(texture, textureMask, offset);
        }
    }
}
