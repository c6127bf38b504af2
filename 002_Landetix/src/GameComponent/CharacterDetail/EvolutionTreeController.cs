/*
 * Builds the evolution tree view for one user character and handles the evolve and close buttons.
 * Initialize derives grid spacing from three placed marker objects and builds the lineage and
 * evolution tree for the character. It then lays out the tree recursively from its top node or,
 * when no tree exists, shows the character followed by an empty placeholder. While drawing, it
 * decides from the tree whether the character can still evolve, and SetupButton uses that to show
 * or hide the evolve button. Pressing evolve raises JumpScene and switches to the character
 * evolution scene with this character's instance ID.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Landetix.GameComponent.CharacterDetail
{
	using TeldaRel.Scene;
    using Model.Character;
    using Model.Character.Evolution;
    using Common;
    
    /// <summary>
    ///     進化ツリーコントローラ
    /// </summary>
    public class EvolutionTreeController : GameBehaviour
    {
        #region inspector
        [SerializeField]
        private GameObject offsetObject;

        [SerializeField]
        private GameObject treeIconPrefab;

        [SerializeField]
        private GameObject treeLinePrefab;

        [SerializeField]
        private GameObject targetObject1;

        [SerializeField]
        private GameObject targetObject2;

        [SerializeField]
        private GameObject targetObject3;

        [SerializeField]
        private GameObject closeButton;

        [SerializeField]
        private GameObject evoButton;
        #endregion

        private const string TouchGuardKey     = "CharacterDetail.EvolutionTree.OnClose";

        public  event System.Action JumpScene  = () => {};

        /// <summary>
        /// Horizontal distance between tree levels; InitializeOffset replaces it when all three
        /// target objects are assigned.
        /// </summary>
        [SerializeField]
        private float deltaX                   = 300.0f;

        /// <summary>
        /// Vertical spacing used when a node has two or three children.
        /// </summary>
        [SerializeField]
        private float deltaY                   = 300.0f;

        private IUserCharacter          userCharacterModel;
        private CharacterModel          characterModel;
        private EvolutionTreeModel      treeModel;

        /// <summary>
        /// Serialized default that TraverseTree overwrites whenever a tree with a top node exists;
        /// it decides whether the evolve button is shown.
        /// </summary>
        [SerializeField]
        private bool selectable;
        /// <summary>
        /// The icon currently marked selected, kept so OnSelectionCell can clear it when another
        /// icon is tapped.
        /// </summary>
        private GameObject selectedObject;

        #region Unity event methods
        private void Start()
        {
            selectedObject = null;
        }
        #endregion

        #region public methods
        public void Initialize( IUserCharacter userCharacterModel )
        {
            this.userCharacterModel = userCharacterModel;
            characterModel          = userCharacterModel.CharacterModel;

            Debug.Log( "EvolutionTreeController:Initialize:" + characterModel.Name + ":" + characterModel.CharacterID );

            // Runs before drawing, so the layout uses the spacing measured from the scene.
            InitializeOffset();

            treeModel = null;

            // Any exception while building is logged and leaves treeModel null, which sends
            // drawing to the no-tree layout.
            try
            {
                CharacterLineageBuilder lineageBuilder = new CharacterLineageBuilder();
                CharacterLineageModel   lineageModel   = lineageBuilder.BuildByCharacterID( characterModel.CharacterID );
    
                if( lineageModel != null )
                {
                    // 進化ツリー生成
                    EvolutionTreeBuilder treeBuilder     = new EvolutionTreeBuilder();
                    treeModel = treeBuilder.BuildByLineageID( lineageModel.LineageID );
                }
                else
                {
                    Debug.Log( "No Evolution!" );
                }
            }
            catch( System.Exception ex )
            {
                Debug.Log( ex );
            }

            // ツリー描画
            TraverseTree( treeModel );

            // ボタンを整える
            SetupButton();
        }

        /// <summary>
        /// Must run after TraverseTree, because the selectable flag it reads is set while the tree
        /// is drawn.
        /// </summary>
        private void SetupButton()
        {
            if( selectable )
            {
                closeButton.SetActive( true );
                evoButton.SetActive( true );
            }
            else
            {
                closeButton.SetActive( true );
                evoButton.SetActive( false );
                // With the evolve button hidden, the close button moves to x = 0 and keeps its
                // height.
                closeButton.transform.localPosition = new Vector3( 0.0f, closeButton.transform.localPosition.y, 0.0f );
            }
        }
        #endregion
        
        #region private methods
        private void InitializeOffset()
        {
            if( targetObject1 != null && targetObject2 != null && targetObject3 != null )
            {
                // Column spacing is the x gap between targets 1 and 2, and row spacing the y gap
                // between targets 2 and 3; targets at (0,0), (250,0) and (250,-200) give 250 and
                // -200.
                float deltaX = targetObject2.transform.localPosition.x - targetObject1.transform.localPosition.x;
                float deltaY = targetObject3.transform.localPosition.y - targetObject2.transform.localPosition.y;
                
                this.deltaX = deltaX;
                this.deltaY = deltaY;
            }
        }
        #endregion

        #region action method
        // 進化ボタンが押された時にここに
        public void OnJumpToEvolution()
        {
            // The guard and unguard both happen within this single call, around the event and the
            // scene switch request.
            TouchGuardManager.Guard( TouchGuardKey );
            {
                Debug.Log( "Todo:Jump To Evolution!");

                // Raising JumpScene lets the panel drop its back-history entry before the scene
                // changes.
                JumpScene();

                // キャラ進化に戻ってきたら、キャラ詳細に自動的に戻る
                SceneSwitcher.SwitchScene( Scenes.CharacterEvolution,
                    new Model.SceneParameter.CharacterEvolutionSceneParameter(Model.SceneParameter.CharacterEvolutionSceneParameter.InnerSceneType.Evolve, userCharacterModel.InstanceID ) );
            }
            TouchGuardManager.Unguard( TouchGuardKey );
        }
        #endregion

        #region debug
        private void TraverseTree( EvolutionTreeModel treeModel )
        {
            if( treeModel != null && treeModel.TopNode != null )
            {
            	EvolutionTreeNodeModel treeNodeModel = treeModel.TopNode;
                
                // True only when this character's own node has at least one destination; the
                // search covers the whole tree, so the answer does not depend on where the
                // character sits in it.
                selectable = GetEvolutionable( treeNodeModel );
                
            	if( treeNodeModel != null )
            	{
            	    TraverseNodeDebug( treeNodeModel );
            	    TraverseNode( treeNodeModel );
            	}
            }
            else
            {
                // 進化ツリーが無ければ自分とnothingを表示する
                TraverNoTree( characterModel );
            }
        }

        /// <summary>
        /// Recurses until it finds the node with this character's ID, then answers whether that
        /// node has destinations. In a chain A to B to C this is true for A or B, false for C, and
        /// false when the character is absent.
        /// </summary>
        private bool GetEvolutionable( EvolutionTreeNodeModel node  )
        {
            if( node.CharacterModel.CharacterID == characterModel.CharacterID ) // 自分だったら
            {
               if( node.HasDestination )
               {
                   return true;
               }
               else
               {
                   return false;
               }
            }
            else// 子を見る
            {
                if( node.HasDestination )
                {
                    IList<EvolutionTreeNodeModel> destinations = node.Destinations; 
                    if( destinations != null && destinations.Count != 0 )
                    {
                        foreach( var child in destinations )
                        {
                            bool bResult = GetEvolutionable( child );
   
                            if( bResult )
                            {
                                return true;
                            }
                        }
                    }
                }

                return false;  
            }
        }

        /// <summary>
        /// Places the icon for node at (dX, dY) and recurses into its children one column to the
        /// right, at dX + deltaX; level counts depth from the top node.
        /// </summary>
        private void TraverseNode( EvolutionTreeNodeModel node, int level = 0, float dX = 0.0f, float dY = 0.0f )
        {
            bool selectable = false;

            // アイコンを取得
            CharacterModel model = node.CharacterModel; 

            if( model != null )
            {
                // ロードする
                GameObject treeObject = NGUITools.AddChild( offsetObject, treeIconPrefab );
                treeObject.transform.localPosition = new Vector3( dX, dY, 0.0f );
                
                // コントローラを取得
                EvolutionIconController controller = treeObject.GetComponent< EvolutionIconController >();
                          
                // 初期化
                controller.Initialize( node.CharacterModel );
                
                // 選択可能だったら登録
                if( selectable )
                {
                    controller.SetSelectable( selectable );
                    controller.TapCell += OnSelectionCell;
                }
                
                // 現在の進化だったらon
                if( characterModel.CharacterID == model.CharacterID )
                {
                    // Highlights the cell whose character matches the one this tree was opened
                    // for.
                    controller.SetCurrent( true );
                }

                if( node.HasDestination ) // 子供が存在したら
                {
                    IList<EvolutionTreeNodeModel> destinations = node.Destinations; 

                    if( destinations != null && destinations.Count != 0 )
                    {
                        int childCount = destinations.Count;
                    
                        // Each parent gets one line object, anchored at the parent's position and
                        // told how many children to connect.
                        GameObject lineObject = NGUITools.AddChild( offsetObject, treeLinePrefab );
                        lineObject.transform.localPosition = new Vector3( dX, dY, 0.0f );
                        EvolutionLineController lineController = lineObject.GetComponent< EvolutionLineController >();
                        
                        // 子供の数分ラインを用意する
                        lineController.SetCount( childCount );

                        if( childCount == 1 )
                        {
                            foreach( var child in destinations )
                            {
                                TraverseNode( child, level + 1, dX + deltaX, dY );
                            }
                        }
                        else if( childCount == 2 )
                        {
                            // Two children sit half a row above and below the parent; with deltaY
                            // 300 and the parent at 0, they are placed at -150 and 150.
                            float[] childY = new float[] 
                            {
                                -deltaY / 2.0f,
                                deltaY / 2.0f,
                            };

                            int i = 0;
                            
                            foreach( var child in destinations )
                            {
                                TraverseNode( child, level + 1, dX + deltaX, dY + childY[ i ] );
                                i ++;
                            }
                        }
                        else if( childCount == 3 )
                        {
                            // Three children sit one full row up, level with the parent, and one
                            // full row down; with deltaY 300 that is -300, 0 and 300. Only counts
                            // of one, two or three get child icons.
                            float[] childY = new float[] 
                            {
                                -deltaY,
                                 0.0f,
                                 deltaY,
                            };

                            int i = 0;
                            
                            foreach( var child in destinations )
                            {
                                TraverseNode( child, level + 1, dX + deltaX, dY + childY[ i ] );
                                i ++;
                            }
                        }
                    }
                }// 条件end
                else if( level == 0 ) // 進化ツリーのレベル0のノードだったら、左に移動して、nothingを表示する
                {
                    // ラインをデフォルトにくっつける
                    GameObject lineObject = NGUITools.AddChild( offsetObject, treeLinePrefab );
                    // A top node with no destinations still gets a single line and an empty
                    // placeholder one column to the right, matching the no-tree layout.
                    lineObject.transform.localPosition = new Vector3( dX, dY, 0.0f );
                    EvolutionLineController lineController = lineObject.GetComponent< EvolutionLineController >();
                    lineController.SetCount( 1 );

                    GameObject nothingObject = NGUITools.AddChild( offsetObject, treeIconPrefab );
                    nothingObject.transform.localPosition = new Vector3( dX + deltaX, dY, 0.0f );
                    nothingObject.GetComponent<EvolutionIconController>().InitializeNothing();
                }
            }
        }

        
        /// <summary>
        /// Used when no tree could be built. The character is drawn at the origin and marked
        /// current, since the only call passes the same character held in the field. A line and an
        /// empty placeholder one column to the right follow it.
        /// </summary>
        private void TraverNoTree( CharacterModel characterModel, float dX = 0.0f, float dY = 0.0f )
        {
            bool selectable = false;

            // ロードする
            GameObject treeObject = NGUITools.AddChild( offsetObject, treeIconPrefab );
            treeObject.transform.localPosition = new Vector3( dX, dY, 0.0f );
       
            // コントローラを取得
            EvolutionIconController controller = treeObject.GetComponent< EvolutionIconController >();
            
            // 自分を初期化
            controller.Initialize( this.characterModel );

            // 選択可能だったら登録
            if( selectable )
            {
                controller.SetSelectable( selectable );
                controller.TapCell += OnSelectionCell;
            }
            
            // 現在の進化だったらon
            if( this.characterModel.CharacterID == characterModel.CharacterID )
            {
                controller.SetCurrent( true );
            }

            // 子供を一つ用意
            GameObject lineObject = NGUITools.AddChild( offsetObject, treeLinePrefab );
            lineObject.transform.localPosition = new Vector3( dX, dY, 0.0f );
            EvolutionLineController lineController = lineObject.GetComponent< EvolutionLineController >();
            lineController.SetCount( 1 );

            // nothingを生成
            GameObject nothingObject = NGUITools.AddChild( offsetObject, treeIconPrefab );
            nothingObject.transform.localPosition = new Vector3( dX + deltaX, dY, 0.0f );
            
            nothingObject.GetComponent< EvolutionIconController >().InitializeNothing();
        }

        /// <summary>
        ///     キャラクター進化ツリーを繰り返し
        /// </summary>
        private void TraverseNodeDebug( EvolutionTreeNodeModel nodeModel, int level = 0 )
        {
            // Logs every node in pre-order with its depth, such as level 1 for a direct
            // destination of the top node.
            CharacterModel characterModel = nodeModel.CharacterModel;

            if( characterModel != null )
            {
                Debug.Log( "Evo:(" + level + "):" + characterModel.Nickname + ":" + characterModel.CharacterID );

                if( nodeModel.HasDestination )
                {
                    IList<EvolutionTreeNodeModel> destinations = nodeModel.Destinations; 
    
                    if( destinations != null && destinations.Count != 0 )
                    {
                        foreach( var child in destinations )
                        {
                            TraverseNodeDebug( child, level + 1 );
                        }
                    }
                }
            }
        }
        #endregion

        #region action
        private void OnSelectionCell( GameObject go )
        {
            // Keeps at most one cell selected by clearing the previous one first; SetSelected only
            // takes effect on cells that were made selectable.
            if( selectedObject != null)
            {
                selectedObject.GetComponent< EvolutionIconController >().SetSelected( false );
                go.GetComponent< EvolutionIconController >().SetSelected( true );
                selectedObject = go;
            }
            else
            {
                go.GetComponent< EvolutionIconController >().SetSelected( true );
                selectedObject = go;
            }
        }
        #endregion
    }
}
