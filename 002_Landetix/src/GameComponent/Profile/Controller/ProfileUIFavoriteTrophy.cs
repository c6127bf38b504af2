/*
 * Shows the user's favorite trophies as icons in a fixed row of UI texture slots. Initialize first
 * maps each serialized texture to a slot ID starting at 1. It then goes through each favorite
 * entry that has a matching slot and either hides the icon when no trophy is set or gives it a
 * copied material holding the trophy's thumbnail and mask.
 */
using UnityEngine;
using System.Collections.Generic;
using Landetix.Model.Character;
using Landetix.Model.Inventory;
using Landetix.Library.Resource;
using Landetix.Dao.PlayerData;
using System;
using Landetix.GameComponent.Common;
using Landetix.Library;
using Path = Landetix.Library.Resource.Path;

namespace Landetix.GameComponent.Profile.Controller
{
    public class ProfileUIFavoriteTrophy : GameBehaviour
    {
        [SerializeField] private UITexture[] trophyIconTexture;

        /// <summary>
        /// Keyed by slot ID starting at 1, so the texture at array index 0 is slot 1 and the one at
        /// index 2 is slot 3.
        /// </summary>
        private Dictionary<byte, UITexture> trophyIconTextureBySlotID;

        public void Initialize(List<IUserFavoriteTrophyDataEntry> userFaroriteTrophyDataEntries)
        {
            // Rebuilt on every call, so calling Initialize again does not make Add fail on keys
            // already present.
            trophyIconTextureBySlotID = new Dictionary<byte, UITexture>();
            for(int i = 0, count = trophyIconTexture.Length; i < count; i++)
            {
                var iconTexture = trophyIconTexture[i];
                trophyIconTextureBySlotID.Add((byte)(i + 1), iconTexture);
            }

            userFaroriteTrophyDataEntries.ForEach(userFaroriteTrophyDataEntry =>
            {
                // Entries whose SlotID has no texture are skipped, and slots with no entry keep
                // whatever enabled state and material they already had.
                if(trophyIconTextureBySlotID.ContainsKey(userFaroriteTrophyDataEntry.SlotID))
                {
                    var iconTexture = trophyIconTextureBySlotID[userFaroriteTrophyDataEntry.SlotID];

                    // A null TrophyID marks an empty slot, so the icon is disabled and no item
                    // lookup is made.
                    if(userFaroriteTrophyDataEntry.TrophyID == null)
                    {
                        iconTexture.enabled = false;
                        return;
                    }

                    iconTexture.enabled = true;
                    
                    TrophyItemData trophyItemData = 
                        InventoryDataModel.GetItemData<TrophyItemData>(InventoryItemType.Trophy, userFaroriteTrophyDataEntry.TrophyID.Value);

                    // The current material is the template, so its shader and other settings carry
                    // over and only the two textures change.
                    iconTexture.material = ReplaceMaterial(iconTexture.material, trophyItemData.ThumbnailImagePath, trophyItemData.ThumbnailImageMaskPath);
                }
            });
        }

        private Material ReplaceMaterial(Material sourceMaterial, String thumbnailPath, string thumbnailMaskPath)
        {
            // With no template there is nothing to copy, so after the warning the icon ends up
            // with a null material.
            if (sourceMaterial == null)
            {
                Debug.LogWarning("Material not specified.");
                return null;
            }

            Material newMaterial = new Material(sourceMaterial);

            // A null path skips the lookup and leaves that shader texture set to null.
            Texture2D thumbnail = thumbnailPath == null ? null : TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D>(thumbnailPath);
            Texture2D thumbnailMask = thumbnailMaskPath == null ? null : TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D>(thumbnailMaskPath);

            newMaterial.SetTexture("_MainTex", thumbnail);
            newMaterial.SetTexture("_MaskTex", thumbnailMask);

            return newMaterial;
        }
    }
}
