/*
 * Shows a facility image as an icon, with a separate widget for castles and the other one hidden.
 * SetFacility sizes the chosen widget from FacilityPopupBase, assigns the sprite, and shifts it so
 * the sprite's bounds center, not its pivot, sits at the widget's stored home position. Awake
 * hides both until then.
 */
using Landetix.Dao.MasterData;
using Landetix.Model.City;
using TeldaRel;
using UnityEngine;

namespace Landetix.GameComponent.City
{
    public class FacilityIcon : GameBehaviour
    {
        [SerializeField]
        private UI2DSprite facilitySprite;      // 外郭以外の施設  
        
        [SerializeField]
        private UI2DSprite castleSprite;        // 外郭

        private bool basePositionsStored;
        private Vector3 facilityBasePos;
        private Vector3 castleBasePos;

        public void SetFacility(int facilityID, int facilityLevel)
        {
            // Levels below 1 are shown as level 1.
            facilityLevel = Mathf.Max(facilityLevel, 1);
            UI2DSprite sprite = null;

            if (CityModel.IsCastle(facilityID))
            {
                castleSprite.gameObject.SetActive(true);
                facilitySprite.gameObject.SetActive(false);
                
                sprite = castleSprite;
            }
            else
            {
                facilitySprite.gameObject.SetActive(true);
                castleSprite.gameObject.SetActive(false);
                
                sprite = facilitySprite;
            }
            
            sprite.material = new Material(sprite.material);

            Vector3 size = FacilityPopupBase.GetFacilityIconSize(facilityID, facilityLevel);
            sprite.height = (int)size.y;
            sprite.width = (int)size.x;
            FacilityPopupBase.SetFacilitySprite(sprite, facilityID, facilityLevel);

            Bounds bounds = sprite.sprite2D.bounds;
            // center/extents is the bounds center's distance from the pivot in half-sizes; halving
            // and multiplying by widget size gives widget units. center.x 0.5, extents.x 1, width
            // 100 gives offsetX -25, so the widget moves 25 right.
            float offsetX = (-bounds.center.x / bounds.extents.x) / 2f * sprite.width ;
            float offsetY = (-bounds.center.y / bounds.extents.y) / 2f * sprite.height;
            Vector3 scale = sprite.transform.localScale;
            // Home positions are read once on the first call, so later calls offset from the
            // originals instead of piling up.
            if (!basePositionsStored)
            {
                facilityBasePos = facilitySprite.transform.localPosition;
                castleBasePos = castleSprite.transform.localPosition;
                basePositionsStored = true;
            }
            Vector3 pos = sprite == castleSprite ? castleBasePos : facilityBasePos;
            pos.x -= offsetX * scale.x;
            pos.y -= offsetY * scale.y;
            sprite.transform.localPosition = pos;
        }


        void Awake()
        {
            facilitySprite.gameObject.SetActive(false);
            castleSprite.gameObject.SetActive(false);
        }
    }
}
