/*
 * Lets the character detail view cycle through one evolution chain with a single button.
 * Initialize builds the list only when the EVOLUTION_SWITCH_BUTTON flag is set. The list starts at
 * the given character's node in the evolution tree and follows the first branch of each later
 * stage. The button is shown only when the list has at least two entries. Each OnClickButton
 * advances a wrapping index and re-initializes the parameter and rarity controllers with the next
 * character; currentIndex and showTypeFlags carry state from Initialize to the clicks.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Landetix.GameComponent.CharacterDetail
{
    using Common;
    using Model.Character;
    using Model.Character.Evolution;

    public class EvolutionSwitchController : GameBehaviour
    {
        #region inspector
        [SerializeField]
        private GameObject buttonObject;
        [SerializeField]
        private CharacterParametersController characterParametersController;
        [SerializeField]
        private CharacterRarityController characterRarityController;
        #endregion

        private List< CharacterModel > characterList = new List< CharacterModel >();
        /// <summary>
        /// Flags from Initialize, reused as the base for each click; the evoluted flag is added per
        /// click and never stored back here.
        /// </summary>
        private uint                   showTypeFlags;
        /// <summary>
        /// Index in characterList of the character now displayed; Initialize resets it to 0, the
        /// entry for the given character.
        /// </summary>
        private int                    currentIndex;

        public bool IsSwitchable
        {
            get
            {
                return (characterList.Count >= 2);
            }
        }

        public void Initialize( CharacterModel characterModel, uint showTypeFlags )
        {
            this.showTypeFlags = showTypeFlags;

            // リストを用意
            characterList = new List< CharacterModel >();
            currentIndex  = 0;

            // The list is built only when the EVOLUTION_SWITCH_BUTTON flag is set. Otherwise it stays
            // empty and the button is hidden.
            if( ( this.showTypeFlags & (uint)CharacterDetailController.ShowType.EVOLUTION_SWITCH_BUTTON ) != 0 )
            {
                // Any failure in building the lineage or tree returns null here, which leaves the
                // list empty and the button hidden.
                EvolutionTreeModel treeModel = GetEvolutionTreeModel( characterModel );

                if( treeModel != null )
                {
                    // The list starts at the node for this character, not at the tree's top node.
                    EvolutionTreeNodeModel node = FindTopTreeNode( treeModel.TopNode, characterModel );

                    if( node != null )
                    {
                        // 進化前が有ったら進化前から表示する
                        AddCharacterModels( characterList, node );
                    }
                }
            }
            
            // リストが1件以下だったらボタンを非表示にする
            buttonObject.SetActive( IsSwitchable );
        }

        private EvolutionTreeModel GetEvolutionTreeModel( CharacterModel characterModel )
        {
            try
            {
                CharacterLineageBuilder lineageBuilder = new CharacterLineageBuilder();
                CharacterLineageModel   lineageModel   = lineageBuilder.BuildByCharacterID( characterModel.CharacterID );
                
                if( lineageModel != null )
                {
                    // 進化ツリー生成
                    EvolutionTreeBuilder treeBuilder     = new EvolutionTreeBuilder();
                    EvolutionTreeModel   evolutionModel = treeBuilder.BuildByLineageID( lineageModel.LineageID );
                    return evolutionModel;
                }
                else
                {
                    Debug.Log( "No Evolution!" );
                }
            }
            catch( System.Exception ex )
            {
                // Exceptions are only logged, so callers see null just as when no lineage exists.
                Debug.Log( ex );
            }

            return null;            
        }

        /// <summary>
        /// Depth-first search in pre-order from nodeModel; returns the first node whose CharacterID
        /// matches, or null when none does.
        /// </summary>
        private EvolutionTreeNodeModel FindTopTreeNode( EvolutionTreeNodeModel nodeModel, CharacterModel characterModel )
        {
            if( nodeModel == null )
                return null;

            if( nodeModel.CharacterModel.CharacterID == characterModel.CharacterID )
            {
                return nodeModel;
            }

            foreach( var child in nodeModel.Destinations )
            {
                EvolutionTreeNodeModel resultNodeModel = FindTopTreeNode( child, characterModel );

                if( resultNodeModel != null )
                {
                    return resultNodeModel;
                }
            }

            return null;
        }

        /// <summary>
        /// Appends this node and then follows only Destinations[0] at each branch; for A with
        /// destinations B and C, where B leads to D, the list becomes A, B, D.
        /// </summary>
        private void AddCharacterModels( List< CharacterModel > characterList, EvolutionTreeNodeModel nodeModel )
        {
            if( nodeModel != null )
            {
                characterList.Add( nodeModel.CharacterModel );

                if( nodeModel.Destinations.Count >= 1 )
                {
                    // 分岐が有ったら一旦１本目の線の方だけ使用
                    AddCharacterModels( characterList, nodeModel.Destinations[ 0 ] );
                }
            }
        }

        public void OnClickButton()
        {
            if( IsSwitchable )
            {
                // 現在の次のを取得する
                UIButton button = buttonObject.GetComponent< UIButton >();
                
                int count       = characterList.Count;
                // Wraps back to the start; with three entries the index goes 0, 1, 2, 0.
                int nextIndex   = ( currentIndex + 1 ) % count;
                CharacterModel characterModel = characterList[ nextIndex ];
                
                uint nextShowTypeFlags = showTypeFlags;

                if( nextIndex == 0 )
                {
                    // The first sprite marks the first entry of the list, and the second sprite
                    // every later entry.
                    button.normalSprite = "details_btn_evolution01";
                }
                else
                {
                    button.normalSprite = "details_btn_evolution02";
                    // Every stage after the first also gets the EVOLUTION_SWITCH_EVOLUTED flag, and the
                    // button sprite marks that state.
                    nextShowTypeFlags |= (uint)CharacterDetailController.ShowType.EVOLUTION_SWITCH_EVOLUTED;
                }

                // 次を表示する
                characterParametersController.Initialize( characterModel, nextShowTypeFlags );
                // Only these two controllers are refreshed; the index is stored afterwards, so the
                // next click continues from here.
                characterRarityController.Initialize( characterModel );

                currentIndex = nextIndex;
            }
        }
    }
}
