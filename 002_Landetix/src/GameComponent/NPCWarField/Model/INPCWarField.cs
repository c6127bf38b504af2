using UnityEngine;
using Landetix.GameComponent.WarField.Model;

namespace Landetix.GameComponent.NPCWarField.Model
{
	/// <summary>
	/// Map layout data for a war field. The loop, first and last flags are typed uint rather than
	/// bool, so read them as numeric flags.
	/// </summary>
	public interface INPCWarField : IModelBase
	{
		/// <summary>
		/// ID.
		/// </summary>
		uint ID { get; }

		/// <summary>
		/// シナリオID.
		/// </summary>
		uint ScenarioID { get; }

		/// <summary>
		/// WarField ID.
		/// </summary>
		uint WarFieldID { get; }

		/// <summary>
		/// 次のWarField ID.
		/// </summary>
		uint NextwarFieldID { get; }

		/// <summary>
		/// ループするマップか.
		/// </summary>
		uint IsLoopMap { get; }

		/// <summary>
		/// 最初のマップか.
		/// </summary>
		uint IsFirstMap { get; }

		/// <summary>
		/// 最後のマップか.
		/// </summary>
		uint IsLastMap { get; }

		/// <summary>
		/// マップに入る方向.
		/// </summary>
		NPCWarField.MapGatewayDir IntoMapDir { get; }

		/// <summary>
		/// マップから出る方向.
		/// </summary>
		NPCWarField.MapGatewayDir OutofMapDir { get; }

		/// <summary>
		/// Range.
		/// </summary>
		NPCWarField.RangeType Range { get; }

		/// <summary>
		/// ユニット初期位置のオフセット.
		/// </summary>
		Vector3 GetInitUnitPosOffset();

		/// <summary>
		/// ユニット退出位置のオフセット.
		/// </summary>
		Vector3 GetLeaveUnitPosOffset();

		/// <summary>
		/// エリアルートの初期オフセット.
		/// </summary>
		Vector3 GetInitAreaRouteOffset(IWarField warField, IArea area);

		/// <summary>
		/// 入口のエリアか.
		/// </summary>
		bool IsAreaEntrance(global::Landetix.Model.WarField.AreaType areaType);

		/// <summary>
		/// 出口のエリアか.
		/// </summary>
		bool IsAreaExit(global::Landetix.Model.WarField.AreaType areaType);
	}
}
