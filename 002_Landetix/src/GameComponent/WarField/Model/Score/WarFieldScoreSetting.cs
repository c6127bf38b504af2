/*
 * Holds fixed score values for a war field: a score for each area type, plus the area-perfect,
 * per-unit and unit-perfect amounts. All of them are set once in the constructor and are read-only
 * from outside. The dictionary is stored by reference, so later changes made by its owner show
 * through AreaScoreByAreaType.
 */
using System.Collections.Generic;

namespace Landetix.GameComponent.WarField.Model.Score
{
	/// <summary>
	/// 戦場スコアセッティング
	/// </summary>
	public class WarFieldScoreSetting : IWarFieldScoreSetting
	{
		public WarFieldScoreSetting(Dictionary<uint, uint> areaScoreByAreaType, uint areaPerfectScore, uint unitScore, uint unitPerfectScore)
		{
			AreaScoreByAreaType = areaScoreByAreaType;
			AreaPerfectScore = areaPerfectScore;
			UnitScore = unitScore;
			UnitPerfectScore = unitPerfectScore;
		}

		/// <summary>
		/// エリアスコアをエリアタイプで管理
		/// </summary>
		/// <value>エリアスコアをエリアタイプで管理</value>
		public Dictionary<uint, uint> AreaScoreByAreaType { get; private set; }
		
		/// <summary>
		/// エリア制覇で得るボーナス点
		/// </summary>
		/// <value>エリア制覇で得るボーナス点</value>
		public uint AreaPerfectScore { get; private set; }
		
		/// <summary>
		/// ユニット単位の撃破スコア
		/// </summary>
		/// <value>ユニット単位の撃破スコア</value>
		public uint UnitScore { get; private set; }
		
		/// <summary>
		/// 全ユニット撃破ボーナス
		/// </summary>
		/// <value>ユニットボンーナスポイント</value>
		public uint UnitPerfectScore { get; private set; }
	}
}
