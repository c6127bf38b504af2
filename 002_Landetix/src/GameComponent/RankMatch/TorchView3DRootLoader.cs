/*
 * Returns the scene's TorchView3DRoot, reusing the live instance when there is one and otherwise
 * instantiating the root prefab from the RankMatch3D asset bundle. Creation finds a camera, a
 * light, and child objects named Torch and BackGround, and throws if any is missing. It then moves
 * the root to y = -1000 and calls Initialize, which publishes the new instance for later Load
 * calls.
 */
using System;
using UnityEngine;
using Landetix.Model.RankMatch;

namespace Landetix.GameComponent.RankMatch
{
    public static class TorchView3DRootLoader
    {
        private static readonly string PrefabLoadPath = "Prefabs/RankMatch/Rmc3D/TorchView3DRoot";
        
        public static TorchView3DRoot Load()
        {
            // DoseExist is checked before Instance because Instance logs an error when no instance
            // exists.
            if (TorchView3DRoot.DoseExist)
            {
                return TorchView3DRoot.Instance;
            }
            
            TorchView3DRoot root = Create();
            return root;
        }
        
        private static TorchView3DRoot Create()
        {
            GameObject rootGo = Load3DRoot();
            // A failed load or instantiate is logged inside Load3DRoot and turned into an
            // exception here.
            if (rootGo == null)
            {
                throw new Exception("rootGo is null");
            }
            
            TorchView3DRoot root = rootGo.AddComponent<TorchView3DRoot>();
            
            // GetComponentInChildren searches the root and its active children and returns the
            // first match, so the prefab should hold a single camera and a single light.
            Camera mainCamera = root.GetComponentInChildren<Camera>();
            if(mainCamera == null)
            {
                throw new Exception("mainCamera is null");
            }
            
            Light mainLight = root.GetComponentInChildren<Light>();
            if(mainLight == null)
            {
                throw new Exception("mainLight is null");
            }
            
            GameObject torchObject = Rmc3DUtil.GetChildObjectByName(root.gameObject, "Torch");
            if(torchObject == null)
            {
                throw new Exception("Torch as torchObject is null");
            }
            
            GameObject backGroundObject = Rmc3DUtil.GetChildObjectByName(root.gameObject, "BackGround");
            if(backGroundObject == null)
            {
                throw new Exception("BackGround as backGroundObject is null");
            }
            
            root.transform.position = new Vector3(0, -1000, 0);
            
            root.Initialize(mainCamera, mainLight, torchObject, backGroundObject);
            
            return root;
        }
        
        private static GameObject Load3DRoot()
        {
            Rmc3DUtil.LoadMode loadMode = Rmc3DUtil.LoadMode.FromAssetBundleLoader;
            
            // Loaded with the .prefab extension from the RankMatch3D bundle; a failure is logged
            // and returned as null instead of throwing.
            GameObject basePrefab = Rmc3DUtil.Load(loadMode, PrefabLoadPath, ".prefab", "RankMatch3D") as GameObject;
            if (basePrefab == null)
            {
                Debug.LogError(string.Format("failed to Load({0}, {1})", loadMode, PrefabLoadPath));
                return null;
            }
            
            GameObject newGameObject = GameObject.Instantiate(basePrefab) as GameObject;
            if (newGameObject == null)
            {
                Debug.LogError(string.Format("failed to Instantiate({1})", loadMode, PrefabLoadPath));
                return null;
            }
                
            return newGameObject;
        }
    }
}
