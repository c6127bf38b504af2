/*
 * Creates one BalloonIcon prefab instance for an area under the UI root's
 * SpecialAreaIconSyncController object. It hands the icon the area, the area's transform and the
 * UI root's first child Camera. After that, it forwards TurnOn, TurnOff, DecreaseIcon and
 * IncreaseIcon calls, with their callbacks, to that icon. The icon lives outside this object's
 * hierarchy, so OnDestroy destroys it explicitly. Initialize must run before any forwarding call.
 */
using System;
using UnityEngine;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.WarField.Model;

namespace Landetix.GameComponent.WarField.Controller
{
    /// <summary>
    /// 特定エリア専用管理クラス
    /// </summary>
    public class SpecialAreaController : GameBehaviour
    {
        // 生成された気球を保持する
        SpecialAreaIconController _specialAreaIconController;
        
        void OnDestroy()
        {
            // Unity's bool test on the component is false both when Initialize never ran and when
            // the icon was already destroyed, so neither case reaches Destroy.
            if (this._specialAreaIconController)
            {
                GameObject.Destroy(this._specialAreaIconController.gameObject);
            }
        }
        
        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize(AreaController areaController, UIRootController uiRootController)
        {
            // 気球を生成
            string kPath = "Prefabs/WarField/BalloonIcon/BalloonIcon";
            
            // Loaded by path from a Resources folder; Resources.Load returns null when no prefab
            // exists there.
            GameObject kSkillBalloonIocnPrefab = Resources.Load<GameObject>(kPath);
            
            GameObject kSkillIconParentObject = uiRootController.GetComponentInChildren<SpecialAreaIconSyncController>().gameObject;
            
            // NGUITools.AddChild instantiates the prefab under the sync controller's object, so
            // the icon sits in the UI hierarchy and not under the area.
            GameObject kBalloonInstance = NGUITools.AddChild(kSkillIconParentObject, kSkillBalloonIocnPrefab);
            
            this._specialAreaIconController = kBalloonInstance.GetComponent<SpecialAreaIconController>();
            
            Camera activateCamera = uiRootController.GetComponentInChildren<Camera>();
            
            this._specialAreaIconController.Initialize(areaController.Area, 
                                                                     areaController.transform,
                                                                     activateCamera);
        }
        
        /// <summary>
        /// ON表示
        /// </summary>
        public void TurnOn(Action callback)
        {
            this._specialAreaIconController.TurnOn(callback);
        }
        
        /// <summary>
        /// 非表示
        /// </summary>
        public void TurnOff(Action callback)
        {
            this._specialAreaIconController.TurnOff(callback);
        }
        
        /// <summary>
        /// 縮小
        /// </summary>
        public void DecreaseIcon(Action callback)
        {
            this._specialAreaIconController.DecreaseIcon(callback);
        }
        
        /// <summary>
        /// 拡大
        /// </summary>
        public void IncreaseIcon(Action callback)
        {
            this._specialAreaIconController.IncreaseIcon(callback);
        }
    }
}
