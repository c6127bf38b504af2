/*
 * Drives one cell of the evolution tree, which shows either a character thumbnail with names,
 * attribute icon and rarity stars, or an empty placeholder. Initialize fills the cell from a
 * CharacterModel and clears the selection and current marks, while InitializeNothing shows only
 * the placeholder. Selection works in two steps: SetSelected has no effect until SetSelectable has
 * been enabled, and a tap reaches TapCell subscribers only while the cell is not already selected.
 * Each change of the current or selected flag is rendered through UpdateGUI.
 */
using UnityEngine;

namespace Landetix.GameComponent.CharacterDetail
{
    using Landetix.Model.Character;
    using Landetix.Library.Resource;
    using Landetix.GameComponent.Common;
    
    public class EvolutionIconController : GameBehaviour
    {
        /// <summary>
        /// Starts with an empty handler, so the event can be raised with no subscribers and needs
        /// no null check.
        /// </summary>
        public event System.Action< GameObject > TapCell = ( GameObject v ) => {};

        #region Inspecter fields
        [SerializeField]
        private UITexture charaTexture;

        [SerializeField]
        private UILabel nameLabel1;

        [SerializeField]
        private UILabel nameLabel2;

        [SerializeField]
        private UISprite attrSprite;

        [SerializeField]
        private GameObject characterObject;

        [SerializeField]
        private GameObject nothingObject;

        [SerializeField]
        private GameObject currentObject;

        [SerializeField]
        private GameObject backObject;

        [SerializeField]
        private GameObject selectionObject;

        [SerializeField]
        private GameObject shadowObject;

        [SerializeField]
        private GameObject rarityStarPrefab;

        [SerializeField]
        private GameObject rarityStarGrid;

        [SerializeField]
        private float starWidth = 14.0f;
        #endregion

        /// <summary>
        /// SetCharacter indexes this array with AttributeID minus 2, so only attribute values 2
        /// through 7 land inside these six entries; for example, AttributeID 4 selects index 2,
        /// "icon_bow_s".
        /// </summary>
        private string[] kindIconName = new string[ 6 ]
        {
            "icon_spear_s",
            "icon_horse_s",
            "icon_bow_s", 
            "icon_gun_s",
            "icon_enhance_s",
            "icon_money_s",
        };

        private bool bSelectable;
        private bool bSelected;
        private bool bCurrent;
        private CharacterModel characterModel;

        #region property
        public CharacterModel CharacterModel
        {
            get
            {
                return characterModel;
            }
        }
        #endregion

        #region public methods
        public void Initialize( CharacterModel characterModel )
        {
            this.characterModel = characterModel;
            SetCharacter( characterModel );
            SetSelected( false );
            SetCurrent( false );
        }

        public void InitializeNothing()
        {
            nothingObject.SetActive(true);
            characterObject.SetActive(false);
            currentObject.SetActive(false);
            selectionObject.SetActive(false);
        }

        public void SetCharacter( CharacterModel characterModel )
        {
            // テクスチャ切り替え
            charaTexture.material = ReplaceMaterial( charaTexture.material, characterModel.CharacterID );

            // nickname receives the Name property and name receives the Nickname property. When
            // they differ, nameLabel1 shows the Nickname property and nameLabel2 the Name
            // property; when they are equal, nameLabel2 is cleared so the text is not shown twice.
            string	nickname = characterModel.Name;
            string	name	 = characterModel.Nickname;

            if ( nickname == name ) // 同じだったら片方は消す
            {
                nameLabel1.text = nickname;
                nameLabel2.text = string.Empty;
            }
            else
            {
                nameLabel1.text = name;
                nameLabel2.text = nickname;
            }
            attrSprite.spriteName = kindIconName[ characterModel.AttributeID - 2 ] ;
            
            SetRarityStar( characterModel );
        }
        
        private void SetRarityStar( CharacterModel characterModel )
        {
            int rarity = ( int )characterModel.Rarity;
            
            // UIGridの子を削除します
            if( rarityStarGrid.transform.childCount != 0 )
            {
                // Destroy removes the old stars at the end of the frame, so after a repeated
                // SetCharacter the grid holds only the newly added stars.
                foreach( Transform child in rarityStarGrid.transform )
                {
                    GameObject.Destroy( child.gameObject );
                }
            }
            
            // Stars draw three depth steps above the thumbnail texture so they stay on top of it.
            int baseDepth = charaTexture.depth + 3;

            // レア度分生成する
            for( int i = 0; i < rarity; i ++ )
            {
                GameObject go = NGUITools.AddChild( rarityStarGrid, rarityStarPrefab );
                UIWidget widget = go.GetComponent< UIWidget >();
                widget.depth = baseDepth;

                // プレハブの中心と、UIGridの中心を調整する。
                float baseLeftOffset = -3.0f * starWidth;
                // Stars are placed starWidth apart, starting three widths left of the grid centre;
                // with starWidth 14 and rarity 4, the x positions are -42, -28, -14 and 0.
                go.transform.localPosition = new Vector3( baseLeftOffset + i * starWidth, 0.0f, 0.0f ); // 横に並べる
            }
        }
        
        public void SetSelectable( bool bSelectable )
        {
            this.bSelectable = bSelectable;
        }

        /// <summary>
        /// Ignored until SetSelectable(true) has been called on this cell; only then is the flag
        /// stored and the visuals refreshed.
        /// </summary>
        public void SetSelected( bool bSelected )
        {
            if( bSelectable )
            {
                this.bSelected = bSelected;
                UpdateGUI();
            }
        }

        public void SetCurrent( bool bCurrent )
        {
            this.bCurrent = bCurrent;
            UpdateGUI();
        }
        #endregion

        #region private methods
        private void UpdateGUI()
        {
            // The current mark and the shadow exclude each other: the current cell is shown
            // without the shadow, and every other cell with it.
            if( bCurrent )
            {
                currentObject.SetActive( true );
                shadowObject.SetActive( false );
            }
            else
            {
                currentObject.SetActive( false );
                shadowObject.SetActive( true );
            }
            
            if( bSelected )
            {
                selectionObject.SetActive( true );
            }
            else
            {
                selectionObject.SetActive( false );
            }
            
            // Every refresh turns the back object on, and nothing in this class turns it off.
            backObject.SetActive( true );
        }
        
        public void OnSelection()
        {
            Debug.Log( "OnSelection" );
            // An already-selected cell does not raise TapCell again, so tapping the same cell
            // twice notifies subscribers only once.
            if( bSelected == false )
            {
                TapCell( gameObject );
            }
        }

        private Material ReplaceMaterial( Material mat, uint characterID )
        {
            // Copies the material so the per-character textures go onto a new instance rather than
            // the one the texture was using; each call creates another copy.
            Material newMaterial = new Material( mat );

            if( newMaterial != null )
            {
                string path = Path.Character.Thumbnail( characterID );            
                var characterTexture = CachedResourceManager.Instance.ResourceCache.GetResource< Texture2D >( path );
                
                string maskPath = Path.Character.ThumbnailMask( characterID );            
                var maskTexture = CachedResourceManager.Instance.ResourceCache.GetResource< Texture2D >( maskPath );

                // Both the thumbnail and the mask must be loaded. If either is missing, the error
                // is logged with the thumbnail path and the copy is returned with its existing
                // textures.
                if( characterTexture != null && maskTexture != null )
                {
                    newMaterial.SetTexture( "_MainTex", characterTexture );
                    newMaterial.SetTexture( "_MaskTex", maskTexture );
                }
                else
                {
                    Debug.LogError( "failed to load assetbundle textue : " + path );
                }
            }
            
            return newMaterial;
        }
        #endregion
    }
}
