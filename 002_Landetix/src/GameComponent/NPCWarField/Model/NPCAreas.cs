/*
 * Keeps the war field's areas both as a list and as a dictionary by area ID, along with the home
 * area of the player and enemy sides. Initialize builds these indexes and must run before
 * PostInitialize, because each area's PostInitialize resolves its neighbours through GetAreaByID.
 * Save data is a dictionary from area ID strings to each area's own save dictionary.
 */
#pragma warning disable 0219,0414
using TeldaRel;
using TeldaRel.Transaction;
using Landetix.GameComponent.NPCWarField.Model;
using Landetix.GameComponent.NPCWarField.Model.Graph;
using Landetix.Dao.MasterData;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.NPCWarField.Model
{
	/// <summary>
	/// 戦場のエリアのコレクションを管理するクラス
	/// </summary>
	public class NPCAreas : ModelBase
	{
        public NPCAreas()
        {
        }

        /// <summary>
        /// エリアコレクションを操作するためのハッシュテーブル
        /// </summary>
        private Dictionary<uint, IArea> areaMap;

        /// <summary>
        /// エリアリスト
        /// </summary>
        private List<IArea> areas = new List<IArea>();

		/// <summary>
		/// エリアリスト
		/// </summary>
		public List<IArea> Areas
		{
			get
			{
				// Returns a copy, so callers cannot change the collection through it.
				return new List<IArea>(this.areas);
			}
		}

		/// <summary>
		/// エリアマップ
		/// </summary>
		public Dictionary<uint, IArea> AreaMap
		{
			get
			{
				// Unlike Areas, this returns the live dictionary, so changes made by callers
				// affect later lookups.
				return this.areaMap;
			}
		}

		public void Initialize(List<IArea> areas)
		{
			// The caller's list is stored as it is, not copied. Add throws on duplicate IDs, and a
			// second area of type 1 or of type 2 also throws, because each side holds only one
			// home area.
			this.areas = areas;

			Dictionary<uint, IArea> areaMap = new Dictionary<uint, IArea>();
            Dictionary<uint, IArea> homeAreaBySide = new Dictionary<uint, IArea>();

			this.areas.ForEach(
				(area) =>
				{
					areaMap.Add(area.ID, area);

					if (area.AreaType == 1)
					{
                        // Type 1 areas become the home of WarFieldSide.Player and type 2 areas the
                        // home of WarFieldSide.Enemy; the readonly field initializers have already
                        // run by the time Initialize is called.
                        homeAreaBySide.Add(playerSide, area);
					}
					else if (area.AreaType == 2)
					{
						homeAreaBySide.Add(enemySide, area);
					}
				}
			);

			// The indexes are assigned only after the loop, so a throw midway leaves the previous
			// dictionaries in place while areas already holds the new list.
			this.areaMap = areaMap;
            this.homeAreaBySide = homeAreaBySide;
		}

        public void PostInitialize(IWarField warField)
        {
            this.areas.ForEach(
                (area) =>
                {
                    area.PostInitialize(warField);
                }
            );
        }

        /// <summary>
        /// エリアを取得する
        /// </summary>
		public IArea GetAreaByID(uint id)
		{
			// An unknown ID logs a warning and returns null instead of throwing;
			// Area.InitializeConnectedAreas relies on this to skip unknown neighbours.
			if (!this.areaMap.ContainsKey(id))
			{
				Debug.LogWarning(string.Format("Area:{0} not exits", id));
				return null;
			}
            return this.areaMap[id];
		}

        /// <summary>
        /// 各陣営の最終地エリアを得る
        /// </summary>
        public IArea GetHomeAreaBySide(uint side)
        {
            // Returns null when no area of that side's home type exists.
            if (this.homeAreaBySide.ContainsKey(side))
            {
                IArea area = this.homeAreaBySide[side];
                return area;
            }
            return null;
        }

		/// <summary>
		/// エリアの各エリアユニット表示開始位置のインクリメント
		/// </summary>
		public void UpdateUnitAlignmentIndex()
		{
			// Each area skips the rotation itself when the war field has no current player.
			this.areas.ForEach(
				delegate(IArea area)
				{
					area.UpdateUnitAlignmentIndex();
				}
			);
		}

		/// <summary>
		/// エリアの保持している情報を保存データから復元する
		/// </summary>
		public void LoadSaveData(Dictionary<string, object> areaDict)
		{
			// Areas missing from the dictionary keep their current state. The count check runs
			// after loading, so 3 areas given 4 entries are all updated before the exception is
			// thrown.
			this.areas.ForEach(
				(area) =>
				{
					string key = area.ID.ToString();
					if (areaDict.ContainsKey(key))
					{
						area.LoadSaveData(areaDict[key] as Dictionary<string, object>);
					}
				}
			);

			if (areas.Count < areaDict.Keys.Count)
			{
				throw new Exception(string.Format("Invalid session. Inconsistent Area count."));
			}
		}

		/// <summary>
		/// エリアの保持している状況で保存用のデータを生成する
		/// </summary>
		public Dictionary<string, object> ToSaveData()
		{
			Dictionary<string, object> areaDict = new Dictionary<string, object>();
			this.areas.ForEach(
				(area) =>
				{
					// Keys are ID strings, matching what LoadSaveData looks up; Initialize has
					// already refused duplicate IDs.
					areaDict.Add(area.ID.ToString(), area.ToSaveData());
				}
			);
			return areaDict;
		}

        /// <summary>
        /// 陣営をキーとした
        /// 各陣営の最終地エリア
        /// </summary>
        private Dictionary<uint, IArea> homeAreaBySide;

        /// <summary>
        /// 陣営、PC
        /// </summary>
        private readonly uint playerSide = WarFieldSide.Player;

        /// <summary>
        /// 陣営、敵
        /// </summary>
        private readonly uint enemySide = WarFieldSide.Enemy;
	}
}
