/*
 * Creates the limited-scenario list view. Build instantiates the list prefab under this GameObject
 * and anchors it here. It then has the LimitedScenarioCellListFactory on the same GameObject
 * create cells under the prefab's grid, and hands those cells to the prefab's CellListController.
 * Initialize must run before Build, and Build before AddCellToList, because each step uses what
 * the previous one set up. Dispose removes the factory's cells and the most recently built list.
 */
using Landetix.Model.WorldMap.Limited;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix
{
    namespace GameComponent
    {
        namespace WorldMap.Limited
        {
            /// <summary>
            /// 限定シナリオリストを作成
            /// </summary>
            public class LimitedScenarioSelectionViewBuilder : GameBehaviour
            {
                [SerializeField]
                private GameObject limitedScenarioSelectionPrefab;

                /// <summary>
                /// Holds only the latest list instance. Each Build overwrites it, so Dispose and
                /// AddCellToList act on the newest one.
                /// </summary>
                private GameObject baseGameObject;

                private LimitedScenarioCellListFactory concreteFactory;

                private List<ICellController> listCells;

                public List<ICellController> ListCells
                {
                    get
                    {
                        return listCells;
                    }
                }

                void Start()
                {
                }

                void Update()
                {
                }

                public void Initialize()
                {
                    concreteFactory = gameObject.GetComponent<LimitedScenarioCellListFactory>();

                    listCells = new List<ICellController>();
                    concreteFactory.Initialize();
                }

                public GameObject Build(List<LimitedScenarioViewModel> listViewModel)
                {
                    baseGameObject = NGUITools.AddChild(gameObject, limitedScenarioSelectionPrefab);
                    // Anchoring to this GameObject makes the list widget follow this object's
                    // bounds.
                    baseGameObject.GetComponent<UIWidget>().SetAnchor(gameObject);

                    var cellAttachedBase = baseGameObject.GetComponent<ListViewBaseStructure>().GetCellAttachedBase();

                    // GameObjectからICellControllerを取得
                    listCells = concreteFactory.Create(cellAttachedBase, listViewModel);

                    baseGameObject.GetComponent<CellListController>().Initialize(listCells);

                    // The scroll position is reset after the cells are attached, and
                    // ListViewBaseStructure defers the reset by one frame.
                    baseGameObject.GetComponent<ListViewBaseStructure>().ResetPosition();

                    return baseGameObject;
                }

                public GameObject AddCellToList(GameObject prefab)
                {
                    var cellAttachedBase = baseGameObject.GetComponent<ListViewBaseStructure>().GetCellAttachedBase();

                    var viewModel = concreteFactory.CreateCellWithPrefab(cellAttachedBase, prefab);

                    // A cell made from an arbitrary prefab goes through AddNoICellControllerCell
                    // and is not added to ListCells.
                    baseGameObject.GetComponent<CellListController>().AddNoICellControllerCell(viewModel);

                    baseGameObject.GetComponent<ListViewBaseStructure>().ResetPosition();

                    return viewModel;
                }

                public void Dispose()
                {
                    concreteFactory.Dispose();

                    Destroy(baseGameObject);
                }

            }
        }
    }
}
