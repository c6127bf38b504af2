/*
 * Static entry points that forward rank-match 3D calls to two singletons, Rmc3DRoot and
 * TorchView3DRoot, checking that they exist where the code shows a check. The main scene is loaded
 * with a background id taken from master data for the current event. The torch view is loaded
 * separately. Whichever of the two is created second copies the lightning animation of the one
 * that already exists. HP helpers turn unit models into per-character life ratios for unit ids 1
 * and 2 and character slots 1 to 5. The point helpers project torch objects through the main
 * camera.
 */
using UnityEngine;

using System.Collections.Generic;
using Landetix.GameComponent.RankMatch;
using Landetix.Dao.MasterData;
using TeldaRel.Transaction;
using Landetix.Model.RankMatch;

namespace Landetix.GameComponent.RankMatch
{
    public static class Rmc3DFacade
    {
        /// <summary>
        /// Loads the main 3D root for the background mapped from the current event id, then, if the
        /// torch view already exists, makes its lightning follow the main scene's lightning.
        /// </summary>
        public static void CreateInstance()
        {
            // 再臨舞祭のidから背景idを取得
            int eventId = GetBackGroundIndex(RmcSystemAPI.EventID);
            Rmc3DRootLoader.Load(eventId);

            if (TorchView3DRoot.DoseExist)
            {
                TorchView3DRoot.Instance.SyncLightning(Rmc3DRoot.Instance.weatherManager.lightningAnimation);
            }
        }
        
        /// <summary>
        /// Loads the 3D objects additively through the loader; how that relates to CreateInstance
        /// is left to Rmc3DRootLoader.
        /// </summary>
        public static void CreateInstance3DObject()
        {
            Rmc3DRootLoader.Load3DObjectAdditive();
        }

        public static void AppearUnit(System.Action finishCallback = null)
        {
            Rmc3DRoot.Instance.AppearUnit(finishCallback);
        }

        public static void AppearUnitFriend(System.Action finishCallback = null)
        {
            Rmc3DRoot.Instance.AppearUnitFriend(finishCallback);
        }

        public static void AppearEnemyUnit(System.Action finishCallback = null)
        {
            Rmc3DRoot.Instance.AppearUnitEnemy(finishCallback);
        }

        public static void DisappearUnit()
        {
            Rmc3DRoot.Instance.DisappearUnit();
        }

        public static void DisappearUnitImmediately()
        {
            Rmc3DRoot.Instance.DisappearUnitImmediately();
        }

        public static void StartSelectUnit()
        {
            Rmc3DRoot.Instance.StartSelectUnit();
        }

        public static void BackSelectUnit()
        {
            Rmc3DRoot.Instance.BackStartSelectUnit();
        }

        /// <summary>
        /// Forwards the byte unit index unchanged to the root's friend-unit selection.
        /// </summary>
        public static void SelectUnit(byte UnitIndex)
        {
            Rmc3DRoot.Instance.SelectFrindUnit(UnitIndex);
        }

        public static void StartBattle(System.Action finishCallback = null)
        {
            Rmc3DRoot.Instance.StartBattle(finishCallback);
        }

        public static void ShowTorch()
        {
            // どのインデックスでも関係無しに表示するのはここね
            Rmc3DRoot.Instance.ShowTorch();
        }

        public static void HideTorch()
        {
            // どのトーチでも関係無しに消えるのはここね
            Rmc3DRoot.Instance.HideTorch();
        }

        public static void UpdateBattlePowerDisplay(int battlePowerNum)
        {
            Rmc3DRoot.Instance.torchManager.UpdateDisplayByBattlePowerNum(battlePowerNum);
        }

        /// <summary>
        /// The screen point is in pixels, from WorldToScreenPoint, with z holding the distance from
        /// the camera.
        /// </summary>
        public static Vector3 GetScreenPointOfTorchObject(int index)
        {
            return _GetScreenPointOf(Rmc3DRoot.Instance.torchManager.GetTorchGameObject(index));
        }

        public static Vector3 GetScreenPointOfTorchObjectLastBurned()
        {
            return _GetScreenPointOf(Rmc3DRoot.Instance.torchManager.GetTorchGameObjectLastBurned());
        }

        public static Vector3 GetViewportPointOfTorchObject(int index)
        {
            return _GetViewportPointOf(Rmc3DRoot.Instance.torchManager.GetTorchGameObject(index));
        }

        public static Vector3 GetViewportPointOfTorchObjectLastBurned()
        {
            return _GetViewportPointOf(Rmc3DRoot.Instance.torchManager.GetTorchGameObjectLastBurned());
        }

        // 燃やした後見えなくすることもあるのでもちろん透明度も関数用意しちゃいます
        public static void SetTorchFireOpacity(int index, float opacity)
        {
            Rmc3DRoot.Instance.torchManager.SetTorchFireOpacity(index, opacity);
        }


        /// <summary>
        /// A missing object yields a vector of negative infinities instead of null, so callers can
        /// test for that value.
        /// </summary>
        private static Vector3 _GetScreenPointOf(GameObject go)
        {
            if (go == null)
            {
                return new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
            }

            var camera = Rmc3DRoot.Instance.mainCamera;
            return camera.WorldToScreenPoint(go.transform.position);
        }

        /// <summary>
        /// Same missing-object rule as the screen variant, but the result is in viewport space,
        /// where the visible area spans 0 to 1 on x and y.
        /// </summary>
        private static Vector3 _GetViewportPointOf(GameObject go)
        {
            if (go == null)
            {
                return new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
            }

            var camera = Rmc3DRoot.Instance.mainCamera;
            return camera.WorldToViewportPoint(go.transform.position);
        }

        /// <summary>
        /// Walks unit keys 1 and 2 and character slots 1 to 5; for a unit that is absent, null or
        /// without characters, every slot is set to 0 as a friend with no animation.
        /// </summary>
        public static void SetUserUnitsHp(Dictionary<byte, IRmcUnitModel> userUnits, bool withAnime = false)
        {
            // 味方ユニットは2ユニットであることは常に保証される
            for (byte i = 1; i <= 2; i++)
            {
                var unitIndex = i;
                // ContainsKey is checked before the indexer, so a missing key never throws.
                if (!userUnits.ContainsKey(i) || userUnits[i] == null || userUnits[i].Characters == null)
                {
                    // ユニットが見付からなかったらHPをゼロに
                    for (int j = 1; j <= 5; j++)
                    {
                        SetCharaHp(true, unitIndex, j, 0, false);
                    }
                    continue;
                }

                var unitModel = userUnits[i];
                SetUnitHp(unitModel, withAnime);
            }
        }

        /// <summary>
        /// The friend flag comes from the model's runtime type: an RmcUserUnitModel is drawn as a
        /// friend, and any other model is drawn as an enemy.
        /// </summary>
        public static void SetUnitHp(IRmcUnitModel unitModel, bool withAnime)
        {
            bool isFriend = unitModel is RmcUserUnitModel;
            if (unitModel == null || unitModel.Characters == null)
            {
                Debug.LogError("Tried to set hp of the invalid unit.");
                return;
            }
            var unitIndex = unitModel.UnitID;

            var characters = unitModel.Characters;
            for (byte j = 1; j <= 5; j++)
            {
                var charaIndex = j;
                // A missing character slot is shown at 0 HP without animation, regardless of
                // withAnime.
                if (!characters.ContainsKey(j))
                {
                    SetCharaHp(isFriend, unitIndex, charaIndex, 0, false);
                    continue;
                }

                var chara = characters[j];

                // The float cast keeps the division from truncating; for example, CurrentLife 300
                // and Life 1200 give a rate of 0.25.
                var hpRate = (float)chara.CurrentLife / chara.Life;
                SetCharaHp(isFriend, unitIndex, charaIndex, hpRate, withAnime);
            }
        }

        /// <summary>
        /// Enemy HP is always set without animation; the side still comes from the model's type
        /// inside SetUnitHp.
        /// </summary>
        public static void SetEnemyUnitHp(IRmcUnitModel unitModel)
        {
            SetUnitHp(unitModel, false);
        }

        public static void SetCharaHp(bool isFriend, int unitIndex, int charaIndex, float hpRate, bool withAnime = false)
        {
            Rmc3DRoot.Instance.SetCharaHp(isFriend, unitIndex, charaIndex, hpRate, withAnime);
        }


        /// <summary>
        /// Loads the torch view, passes it the battle power, and mutes its lightning sound effects;
        /// if the main scene exists, its lightning animation becomes the source that the torch view
        /// copies.
        /// </summary>
        public static void TorchView3D_CreateInstance(RmcBattlePowerModel battlePowerModel)
        {
            var instance = TorchView3DRootLoader.Load();
            instance.torchManager.SetRmcBattlePower(battlePowerModel);

            instance.MuteLightningSE();
            if (Rmc3DRoot.DoseExist)
            {
                instance.SyncLightning(Rmc3DRoot.Instance.weatherManager.lightningAnimation);
            }
        }

        public static void TorchView3D_ZoomIn()
        {
            // Zoom in and zoom out both pass the same fixed step of 0.15f.
            TorchView3DRoot.Instance.ZoomIn(0.15f);
        }

        public static void TorchView3D_ZoomOut()
        {
            TorchView3DRoot.Instance.ZoomOut(0.15f);
        }

        public static void TorchView3D_ResetZoom()
        {
            TorchView3DRoot.Instance.ResetZoom();
        }

    	public static Texture TorchView3D_GetTexture()
    	{
    		return TorchView3DRoot.Instance.sceneTexture;
    	}


        /// <summary>
        /// Applies the weather to each scene that currently exists, so a missing scene is skipped
        /// rather than raising an error.
        /// </summary>
        public static void SetWeather(RmcFeverState weather)
        {
            if (Rmc3DRoot.DoseExist)
            {
                Rmc3DRoot.Instance.SetWeather(weather);
            }
            if (TorchView3DRoot.DoseExist)
            {
                TorchView3DRoot.Instance.SetWeather(weather);
            }
        }

        public static void SetWeatherImmediately(RmcFeverState weather)
        {
            if (Rmc3DRoot.DoseExist)
            {
                Rmc3DRoot.Instance.SetWeatherImmediately(weather);
            }
            if (TorchView3DRoot.DoseExist)
            {
                TorchView3DRoot.Instance.SetWeatherImmediately(weather);
            }
        }

        /// <summary>
        /// Only the torch view is changed here; the main scene keeps its current weather.
        /// </summary>
        public static void SetWeatherOfTorchViewImmediately(RmcFeverState weather)
        {
            if (TorchView3DRoot.DoseExist)
            {
                TorchView3DRoot.Instance.SetWeatherImmediately(weather);
            }
        }

        private static int GetBackGroundIndex(int eventID)
        {
            // The master data is looked up in HeapManager by the type's full name, so it must
            // already be stored under that key.
            var masterData = HeapManager.Get(typeof(RankMatchEventBgMaster).ToString()) as RankMatchEventBgMaster;
            if (masterData == null)
            {
                Debug.LogError("failed to Get RankMatchEventBgMaster from HeapManager");
                return 0;
            }

            var entry = masterData.FindByEventID(eventID);
            if (entry != null)
            {
                return entry.EventTopBgID;
            }

            // Both a missing master and an event without an entry fall back to background id 0.
            return 0;
        }

    }
}
