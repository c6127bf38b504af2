/*
 * Feeds an item's thumbnail path into the inherited UIThumbnail. Rebuild copies the path when Item
 * is set and otherwise leaves ThumbnailPath unchanged.
 */
using UnityEngine;

using Landetix.Model;
using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.Common.UI
{
    /// <summary>
    /// 簡易アイテムアイコン
    /// </summary>
    public class SimpleItemIcon : UIThumbnail
    {
        public Landetix.Model.Inventory.IItem Item { get; set; }
        public void Rebuild ()
        {
            if(this.Item != null){
                this.ThumbnailPath = this.Item.ThumbnailImagePath;
            }
        }
    }
}
