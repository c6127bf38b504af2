/*
 * Holds one NPC war field map's master settings and turns its entry and exit directions into
 * position offsets and castle gateway checks. Initalize copies a master entry into the properties
 * and casts the raw direction and rank numbers to the nested enums. The other methods then read
 * IntoMapDir and OutofMapDir, where None means there is no gateway.
 */
using UnityEngine;
using TeldaRel;
using Landetix.Dao.MasterData;
using Landetix.Model.WarField;
using System;

namespace Landetix.GameComponent.NPCWarField.Model {
public class NPCWarField : ModelBase, INPCWarField
{

	#region public enum

	/// <summary>
	/// None yields zero offsets and makes the castle gateway checks return false.
	/// </summary>
	public enum MapGatewayDir
	{
		None = 0,	// なし;
		Top = 1,	// 上;
		Bottom = 2,	// 下;
		Left = 3,	// 左;
		Right = 4,	// 右;
	}

	public enum RangeType
	{
		Beginners = 1,	// 初級
		Medium = 2,		// 中級
		High = 3,		// 上級
		Overlord = 4,	// 最強
	}

	#endregion

	#region public property

	public uint ID { get; protected set; }										// NPC戦場マスタID
	public uint ScenarioID { get; protected set; }								// シナリオマスタID
	public uint WarFieldID{ get; protected set; }								// 戦場マスタID
	public uint NextwarFieldID{ get; protected set; }							// 次戦場マスタID
	public uint IsLoopMap{ get; protected set; }								// ループマップフラグ
	public uint IsFirstMap{ get; protected set; }								// 最初マップフラグ
	public uint IsLastMap{ get; protected set; }								// 最終マップフラグ
	public MapGatewayDir IntoMapDir{ get; protected set; }						// マップ進入方向
	public MapGatewayDir OutofMapDir{ get; protected set; }						// マップ退出方向
	public RangeType Range{ get; protected set; }								// 難易度ランク


	/// <summary>
	/// Places an entering unit just past the screen edge it comes from, at half the base width or
	/// height plus 50. For example, with a BaseHeight of 1000 and IntoMapDir Top, the result is (0,
	/// 550, 0); None or an undefined value gives zero.
	/// </summary>
	public Vector3 GetInitUnitPosOffset()
	{
		Vector3 ret = Vector3.zero;
		switch (this.IntoMapDir)
		{
			case NPCWarField.MapGatewayDir.Bottom:
				ret.y -= CameraController.ScreenSetting.BaseHeight / 2.0f + 50;
				break;
			case NPCWarField.MapGatewayDir.Top:
				ret.y += CameraController.ScreenSetting.BaseHeight / 2.0f + 50;
				break;
			case NPCWarField.MapGatewayDir.Left:
				ret.x -= CameraController.ScreenSetting.BaseWidth / 2.0f + 50;
				break;
			case NPCWarField.MapGatewayDir.Right:
				ret.x += CameraController.ScreenSetting.BaseWidth / 2.0f + 50;
				break;
			case NPCWarField.MapGatewayDir.None:
			default:
				break;
		}
		return ret;
	}

	/// <summary>
	/// Uses the same rule keyed on OutofMapDir, giving the off-screen point a leaving unit heads
	/// for.
	/// </summary>
	public Vector3 GetLeaveUnitPosOffset()
	{
		Vector3 ret = Vector3.zero;
		switch (this.OutofMapDir)
		{
			case NPCWarField.MapGatewayDir.Bottom:
				ret.y -= CameraController.ScreenSetting.BaseHeight / 2.0f + 50;
				break;
			case NPCWarField.MapGatewayDir.Top:
				ret.y += CameraController.ScreenSetting.BaseHeight / 2.0f + 50;
				break;
			case NPCWarField.MapGatewayDir.Left:
				ret.x -= CameraController.ScreenSetting.BaseWidth / 2.0f + 50;
				break;
			case NPCWarField.MapGatewayDir.Right:
				ret.x += CameraController.ScreenSetting.BaseWidth / 2.0f + 50;
				break;
			case NPCWarField.MapGatewayDir.None:
			default:
				break;
		}
		return ret;
	}
	
	/// <summary>
	/// The start area uses IntoMapDir and the end area uses OutofMapDir. The start check runs
	/// first, so an area that is both gets the entry direction, and any other area gets zero.
	/// Vertical directions move along world z by 12 and horizontal ones along x by 10.
	/// </summary>
	public Vector3 GetInitAreaRouteOffset(IWarField warField, IArea area)
	{
		Vector3 ret = Vector3.zero;
		var mapGatewayDir = NPCWarField.MapGatewayDir.None;
		if (warField.StartArea != null && warField.StartArea.ID == area.ID)
		{
			mapGatewayDir = this.IntoMapDir;
		}
		else if (warField.EndArea != null && warField.EndArea.ID == area.ID)
		{
			mapGatewayDir = this.OutofMapDir;
		}

		switch (mapGatewayDir)
		{
			case NPCWarField.MapGatewayDir.Bottom:
				ret.z -= 12;
				break;
			case NPCWarField.MapGatewayDir.Top:
				ret.z += 12;
				break;
			case NPCWarField.MapGatewayDir.Left:
				ret.x -= 10;
				break;
			case NPCWarField.MapGatewayDir.Right:
				ret.x += 10;
				break;
			case NPCWarField.MapGatewayDir.None:
			default:
				break;
		}
		return ret;
	}

	#endregion

	#region public method

	/// <summary>
	/// A null entry returns at once and leaves the properties at their defaults. Numbers are cast
	/// without range checks, so a value with no enum member falls to the default cases of the
	/// offset switches.
	/// </summary>
	public void Initalize (NPCWarFieldMasterEntry npcWarFieldMaster)
	{
		if (npcWarFieldMaster == null)
		{
			return;
		}

		this.ID = npcWarFieldMaster.ID;
		this.ScenarioID = npcWarFieldMaster.ScenarioID;
		this.WarFieldID = npcWarFieldMaster.WarFieldID;
		this.NextwarFieldID = npcWarFieldMaster.NextWarFieldID;
		this.IsLoopMap = npcWarFieldMaster.IsLoopMap;
		this.IsLastMap = npcWarFieldMaster.IsLastMap;
		this.IntoMapDir = (NPCWarField.MapGatewayDir)npcWarFieldMaster.IntoMapDir;
		this.OutofMapDir = (NPCWarField.MapGatewayDir)npcWarFieldMaster.OutOfMapDir;
		this.Range = (NPCWarField.RangeType)npcWarFieldMaster.Range;
	}

	/// <summary>
	/// This is true only for the user's castle, and only when the map has an entry direction.
	/// </summary>
	public bool IsAreaEntrance (AreaType areaType)
	{
	    // マップの入口にあるコンのみ、マップへの入口となりうる
		if ((areaType == AreaType.UserCastle) &&
			(this.IntoMapDir != NPCWarField.MapGatewayDir.None))
		{
			// 自分の城
			return true;
		}
		return false;
	}

	public bool IsAreaExit (AreaType areaType)
	{
	    // マップの出口にあるコンのみ、マップへの出口となりうる
		if ((areaType == AreaType.EnemyCastle) &&
			(this.OutofMapDir != NPCWarField.MapGatewayDir.None))
		{
			// 敵の城
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		return string.Format ("[NPCWarField: ID={0}, ScenarioID={1}, WarFieldID={2}, NextwarFieldID={3}, IsLoopMap={4}, IsFirstMap={5}, IsLastMap={6}, IntoMapDir={7}, OutofMapDir={8}, Range={9}]", this.ID, this.ScenarioID, this.WarFieldID, this.NextwarFieldID, this.IsLoopMap, this.IsFirstMap, this.IsLastMap, this.IntoMapDir, this.OutofMapDir, this.Range);
	}
	#endregion
}
}
