/*
 * Builds the world-select view once under this object and hands its WorldSelectController to a
 * callback. It instantiates the root prefab, a description panel with a system-message child and
 * an item-icon child, and one icon per world model in the root's grid. Each world's icon texture
 * is loaded into a per-ID dictionary before its icon is created. The icon initializers run in
 * parallel, then the description and controller initializers run in parallel, and the callback
 * fires after the loading indicator closes. While the root object exists, further builds return
 * the same controller at once; Dispose destroys the created objects and empties the texture map.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using TeldaRel;
using Landetix.Library;
using Resource = Landetix.Library.Resource;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Item;
using Landetix.Model.World;

namespace Landetix.GameComponent.WorldMap.WorldSelect
{
    public class WorldSelectViewBuilder : GameBehaviour
    {
        [UnityEngine.SerializeField] private UnityEngine.GameObject worldSelectPrefab;
        [UnityEngine.SerializeField] private UnityEngine.GameObject worldDescriptionPrefab;
        [UnityEngine.SerializeField] private UnityEngine.GameObject worldIconSelectPrefab;
        [UnityEngine.SerializeField] private UnityEngine.GameObject systemMessagePrefab;
        [UnityEngine.SerializeField] private UnityEngine.GameObject itemIconPrefab;

        /// <summary>
        /// The created item-icon object, handed to the description panel's initializer.
        /// </summary>
        private UnityEngine.GameObject itemIconGO;

        private UnityEngine.GameObject systemMessageGO;

        private UnityEngine.GameObject baseGameObject;
        private UnityEngine.GameObject worldDescriptionGO;
        private WorldSelectController worldSelectController;

        private List<UnityEngine.GameObject> worldIconSelectGOs;

        private List<WorldSelectIconController> worldSelectIconControllers;
        private WorldSelectIconController currentWorldSelectIconController;

        /// <summary>
        /// Icon textures keyed by world ID. LoadIconResourcesEnumerator fills the map, and each
        /// icon reads its texture from it when initialized.
        /// </summary>
        private Dictionary<uint, UnityEngine.Texture2D> iconListTextures;

        private WorldModelBuilder worldModelBuilder;

        private WorldSelectViewBuilder()
        {
            // The map is created here, so the loader and Dispose can use it whether or not a build
            // has run.
            iconListTextures = new Dictionary<uint, UnityEngine.Texture2D>();
        }
        
        public IEnumerator BuildEnumerator(uint initialWorldID, WorldModelBuilder worldModelBuilder, GiftModelBuilder giftModelBuilder, Action<WorldSelectController> callback)
        {
            // The root object doubles as a built flag. When it is set, the callback gets the
            // existing controller and the new arguments are ignored.
            if (baseGameObject != null)
            {
                //Builded
                callback(worldSelectController);
                yield break;
            }
            
            LoadingIndicator loadingIndicator = LoadingIndicator.OpenBottomLeftLoadingDialog();

            this.worldModelBuilder = worldModelBuilder;
            //Load model
            List<WorldModel> worldModelList = this.worldModelBuilder.BuildAll();

            //Instantiate Root
            baseGameObject = NGUITools.AddChild(gameObject, worldSelectPrefab);
            // Anchors the root widget to this builder's object so it follows that object's layout.
            baseGameObject.GetComponent<UIWidget>().SetAnchor(gameObject);
            worldSelectController = baseGameObject.GetComponent<WorldSelectController>();
                        
            //Description
            worldDescriptionGO = NGUITools.AddChild(baseGameObject, worldDescriptionPrefab);
            worldDescriptionGO.GetComponent<UIWidget>().SetAnchor(baseGameObject);
            
            // A local object parented under the description panel; its SystemMessageController is
            // passed to the description initializer.
            UnityEngine.GameObject systemMessageGO = NGUITools.AddChild(worldDescriptionGO, systemMessagePrefab);
            
            WorldDescriptionController worldDescriptionController = worldDescriptionGO.GetComponent<WorldDescriptionController>();
            itemIconGO = NGUITools.AddChild(worldDescriptionController.ItemIconRoot, itemIconPrefab);
            itemIconGO.GetComponent<ItemIcon>().SetScale(ItemIcon.ScaleType.Size100);
            
            // The icons must exist before the initializers below run, because
            // worldSelectController.GetInitializer receives the icon list and the selected icon
            // that this step fills in.
            IEnumerator selectIconInitializer = BuildWorldSelectIcons(worldModelList, initialWorldID);
            while(selectIconInitializer.MoveNext())
            {
                yield return selectIconInitializer.Current;
            }

            //Initialize children
            WorldModel initialWorldModel = worldModelList.Find((WorldModel world) => {
                return world.ID == initialWorldID;
            });

            IEnumerator worldDescriptionInitializer = worldDescriptionController.GetInitializer(initialWorldModel, systemMessageGO.GetComponent<SystemMessageController>(),
                itemIconGO.GetComponent<ItemIcon>(), giftModelBuilder);
            IEnumerator worldSelectInitializer = worldSelectController.GetInitializer(worldDescriptionController, worldSelectIconControllers, currentWorldSelectIconController);
            
            IEnumerator parallelizedInitializer = Enumerator.GetParallelized(
                                                        new List<IEnumerator>() { worldDescriptionInitializer,
                                                                                  worldSelectInitializer });
            while(parallelizedInitializer.MoveNext())
            {
                yield return parallelizedInitializer.Current;
            }
            
            loadingIndicator.Close();
            callback(worldSelectController);
        }

        /// <summary>
        /// Loads all icon textures first, then creates one icon per model under the grid in list
        /// order. The icons are initialized in parallel, and the grid is shifted so the row is
        /// centred before it is laid out.
        /// </summary>
        private IEnumerator BuildWorldSelectIcons(List<WorldModel> worldModelList, uint initialWorldID)
        {
            UIGrid grid = baseGameObject.GetComponent<WorldSelectController>().GetParentGrid();

            worldIconSelectGOs = new List<UnityEngine.GameObject>();
            worldSelectIconControllers = new List<WorldSelectIconController>();
            List<IEnumerator> enumerators = new List<IEnumerator>();

            IEnumerator loadIconResourcesEnumerator = LoadIconResourcesEnumerator(worldModelList);

            while(loadIconResourcesEnumerator.MoveNext())
            {
                yield return loadIconResourcesEnumerator.Current;
            }

            foreach (WorldModel worldModel in worldModelList)
            {
                UnityEngine.GameObject selectIconGO = NGUITools.AddChild(grid.gameObject, worldIconSelectPrefab);
                WorldSelectIconController controller = selectIconGO.GetComponent<WorldSelectIconController>();
                // Icons start deselected except the one whose ID equals initialWorldID. If several
                // models share that ID, the last one becomes the current icon.
                WorldSelectIconController.State state = WorldSelectIconController.State.Deselected;
                
                if (worldModel.ID == initialWorldID)
                {
                    state = WorldSelectIconController.State.Selected;
                    currentWorldSelectIconController = controller;
                }

                // The loader adds a key for every model, even when the loaded texture is null. A
                // null texture passes this check and only fails later, inside the icon's
                // initializer.
                if ( ! iconListTextures.ContainsKey(worldModel.ID))
                {
                    throw new KeyNotFoundException("ID: " + worldModel.ID + "'s icon has not been loaded");
                }
                enumerators.Add(controller.GetInitializer(worldModel, state, iconListTextures[worldModel.ID]));
                
                worldIconSelectGOs.Add(selectIconGO);
                worldSelectIconControllers.Add(controller);
            }

            IEnumerator parallelizedInitializer = Enumerator.GetParallelized(enumerators);
            while(parallelizedInitializer.MoveNext())
            {
                yield return parallelizedInitializer.Current;
            }

            int count = worldModelList.Count;
            // Half of (count - 1) cell widths. With cellWidth 200 and 3 worlds, deltaX = 100 * 3 -
            // 100 = 200. Cells at 0, 200 and 400 then sit at -200, 0 and 200, centred on the
            // grid's parent.
            float deltaX = grid.cellWidth / 2 * count - grid.cellWidth / 2;
            
            UnityEngine.Vector2 currentGridPos = grid.gameObject.transform.localPosition;
            // Assigning a Vector2 to localPosition sets z to 0.
            grid.gameObject.transform.localPosition = new UnityEngine.Vector2(-deltaX, currentGridPos.y);
     
            // Lays out the icon objects just added as children of the grid.
            grid.Reposition();
        }
        
        /// <summary>
        /// Dictionary.Add throws on a duplicate world ID, and on IDs still present from an earlier
        /// build that Dispose did not clear. Nothing yields, so all icons load on the first
        /// MoveNext.
        /// </summary>
        private IEnumerator LoadIconResourcesEnumerator(List<WorldModel> worldModelList)
        {
            foreach (WorldModel worldModel in worldModelList)
            {
                iconListTextures.Add(worldModel.ID, CachedResourceManager.Instance.ResourceCache.GetResource<UnityEngine.Texture2D>(Resource.Path.World.IconPath(worldModel.ID)));
            }
            yield break;
        }
        
        #region Dispose
        /// <summary>
        /// Requires a finished build, since worldIconSelectGOs is only created there. Unity
        /// destroys the objects at the end of the frame, after which baseGameObject compares equal
        /// to null and a later BuildEnumerator builds the view again.
        /// </summary>
        public void Dispose()
        {
            Destroy(worldDescriptionGO);
            Destroy(baseGameObject);
            worldIconSelectGOs.ForEach((UnityEngine.GameObject iconSelectGO) => {
                Destroy(iconSelectGO);
            });
            iconListTextures.Clear();
        }
        #endregion

        void Start()
        {
            
        }
        
        void Update()
        {
        }
    }
}
