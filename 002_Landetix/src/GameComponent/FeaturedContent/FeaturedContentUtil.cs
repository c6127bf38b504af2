/*
 * Static helpers shared by the featured-content components. SpawnPrefab forwards to
 * GachaUITools.SpawnPrefab. ColoredDebugLog adds a "[FeaturedContent] " prefix to a message and
 * wraps it in a Unity rich-text color tag. The nested Sound class wraps DeALAudio and keeps one
 * static list of bank names, so LoadBank, UnloadBank and IsVoiceBankLoaded all act on the set
 * recorded by the most recent LoadBank call.
 */
using UnityEngine;
using System.Collections.Generic;
using Landetix.GameComponent.Common.Sound;
using TeldaRel.DeAL;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Gacha;
using Landetix.Library.Resource;

namespace Landetix.GameComponent.FeaturedContent
{
    public static class FeaturedContentUtil
    {
        /// <summary>
        /// Spawns a GameObject.
        /// </summary>
        /// <returns>
        /// Spawned object.
        /// </returns>
        /// <param name='prefab'>
        /// GameObject to spawn.
        /// </param>
        /// <param name='spawnParent'>
        /// Parent Transform.
        /// </param>
        public static GameObject SpawnPrefab(GameObject prefab, Transform spawnParent)
        {
           return GachaUITools.SpawnPrefab(prefab, spawnParent);
        }
        
        // <summary>
        // Show a message on the console in a specified color.
        // </summary>
        public static void ColoredDebugLog(string log, string colorName = "cyan")
        {
            string debugColorTagFormat = DebugColorTagFormat(colorName);
            // For example, ColoredDebugLog("start") logs <color=cyan>[FeaturedContent]
            // start</color>. The message goes in as a format argument, so braces inside it are not
            // parsed.
            Debug.Log(string.Format(debugColorTagFormat, "[FeaturedContent] " + log));
        }
        
        private static string DebugColorTagFormat(string colorName)
        {
            // colorName becomes part of the format string itself, so "red" produces
            // "<color=red>{0}</color>".
            return "<color=" + colorName + ">{0}</color>";
        }
        
        // <summary>
        // Functions to play sounds
        // </summary>
        public static class Sound
        {
            /// <summary>
            /// Static, so the recorded bank names persist across scenes and are shared by every
            /// caller until cleared.
            /// </summary>
            private static List<string> bankNameList = new List<string>();
            
            public static string GetVoiceBankName(uint characterID)
            {
                // The uint ID is cast to int for DeALAudio.
                return DeALAudio.Instance.GetVoiceBankName((int)characterID);
            }
            
            public static void LoadBank(List<string> nameList)
            {
                // Clearing forgets earlier names without unloading them, so a later UnloadBank
                // releases only the banks recorded by this call.
                bankNameList.Clear();
                
                foreach (string name in nameList) {
                    // Duplicates are loaded once: ["a", "b", "a"] loads a and b and records two
                    // names.
                    if (bankNameList.Contains(name) == false) {
                        bankNameList.Add(name);
                        DeALAudio.Instance.LoadBank(name);
                    }
                }
            }
            
            public static void UnloadBank()
            {
                foreach (string name in bankNameList) {
                    DeALAudio.Instance.UnloadBank(name);
                }
                
                bankNameList.Clear();
            }
            
            /// <summary>
            /// Returns true for an empty list, including before any LoadBank and after UnloadBank.
            /// </summary>
            public static bool IsVoiceBankLoaded()
            {
                foreach (string name in bankNameList) {
                    if (DeALAudio.Instance.IsBankLoaded(name) == false) {
                        return false;
                    }
                }                
            
                return true;
            }
            
            public static AudioEvent Play(string bankName, string eventName)
            {
                return DeALAudio.Instance.Play(bankName, eventName);
            }            
            
            public static AudioEvent PlayAppearVoice(uint characterID)
            {
                // The appearance and promotion voice helpers differ only in the BankType they pass
                // to PlayVoice.
                return DeALAudio.Instance.PlayVoice((int)BankType.APPEARANCE, (int)characterID);
            }
            
            public static AudioEvent PlayEvolutionVoice(uint characterID)
            {
                return DeALAudio.Instance.PlayVoice((int)BankType.PROMOTE, (int)characterID);
            }
        }
    }
}
