/*
 * Keeps the cut scenes built from the war field event masters, indexed by cut scene ID, and
 * reports which are still unplayed for a given event type. Initialize must run first, because
 * GetCutScenes, LoadSaveData and ToSaveData all read the map it builds. Save data is a list of
 * per-cut-scene dictionaries, and loading applies only the entries whose ID is in the map.
 */
using UnityEngine;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.NPCWarField.Model;
using Landetix.Model.CutScene;
using Landetix.Model.WarField;

namespace Landetix.GameComponent.NPCWarField.Model
{
    using CutScene = Landetix.Model.WarField.CutScene;
    public class NPCCutScenes : ModelBase
    {
        private List<WarFieldEventMasterEntry> warFieldEventMasters;
        private Dictionary<uint, ICutScene> cutSceneMap;

        public NPCCutScenes()
        {

        }

        public void Initialize(List<WarFieldEventMasterEntry> warFieldEventMasters)
        {
            this.warFieldEventMasters = warFieldEventMasters;
            // Dictionary.Add throws if two created cut scenes share an ID.
            Dictionary<uint, ICutScene> cutSceneMap = new Dictionary<uint, ICutScene>();
            CutScene.CreateMulti(warFieldEventMasters).ForEach((ICutScene cutScene) =>
            {
                cutSceneMap.Add(cutScene.ID, cutScene);
            });

            this.cutSceneMap = cutSceneMap;
        }

        public List<ICutScene> GetCutScenes(WarFieldEventType eventType, System.Func<WarFieldEventMasterEntry, bool> filter = null)
        {
            List<WarFieldEventMasterEntry> filteredWarFieldEventMasters = warFieldEventMasters;

            if (filter == null)
            {
                filter = (WarFieldEventMasterEntry master) =>
                {
                    return true;
                };
            }

            // The event type must match, compared as long values, and then the filter must pass.
            // With no filter, every master of that type is kept.
            filteredWarFieldEventMasters = warFieldEventMasters.FindAll((WarFieldEventMasterEntry master) =>
            {
                if ((long)master.Type != (long)eventType)
                {
                    return false;
                }

                return filter(master);
            });

            List<ICutScene> cutScenes = new List<ICutScene>();
            filteredWarFieldEventMasters.ForEach((WarFieldEventMasterEntry warFieldEventMaster) =>
            {
                // Masters whose CutSceneID has no built cut scene are skipped, and only scenes
                // with PlayCount 0 are returned, so a scene played once is left out. A scene
                // referenced by two matching masters is added twice.
                if (cutSceneMap.ContainsKey(warFieldEventMaster.CutSceneID))
                {
                    ICutScene cutScene = cutSceneMap[warFieldEventMaster.CutSceneID];
                    if (cutScene.PlayCount == 0)
                    {
                        cutScenes.Add(cutScene);
                    }
                }
            });
            return cutScenes;
        }

        public void LoadSaveData(List<object> cutSceneDicts)
        {
            cutSceneDicts.ForEach((object cutSceneObj) =>
            {
                Dictionary<string, object> cutSceneDict = cutSceneObj as Dictionary<string, object>;
                // Each entry needs an ID key. Unknown IDs are ignored, so a saved scene with no
                // master doesn't stop the load.
                uint cutSceneID = uint.Parse(cutSceneDict["ID"].ToString());
                if (cutSceneMap.ContainsKey(cutSceneID))
                {
                    cutSceneMap[cutSceneID].LoadSaveData(cutSceneDict);
                }
            });
        }

        public List<object> ToSaveData()
        {
            List<object> cutSceneDicts = new List<object>();

            // The output follows the dictionary's enumeration order, which is not guaranteed to
            // match the master order.
            foreach (KeyValuePair<uint, ICutScene> pair in cutSceneMap)
            {
                cutSceneDicts.Add(pair.Value.ToSaveData());
            }

            return cutSceneDicts;
        }

    }

}
