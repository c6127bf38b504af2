/*
 * Holds the tip-selection settings read by SceneTransitionModel.GetTransitionPrefab as static
 * properties that forward to one shared singleton instance. The defaults are: filter by target
 * scene, no fixed tip, and tip ID 1.
 */
using UnityEngine;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;

namespace Landetix.Model.SceneTransition
{
public class TransitionTipsConfig : TeldaRel.Singleton<TransitionTipsConfig> {

	// 遷移先のシーンを無視するフラグ.
	private bool isIgnoreTargetScene = false;
	/// <summary>
	/// When true, tips are drawn from all master entries instead of those for the next scene.
	/// </summary>
	public static bool IsIgnoreTargetScene {
		get {
			return TransitionTipsConfig.Instance.isIgnoreTargetScene;
		}
		set {
			TransitionTipsConfig.Instance.isIgnoreTargetScene = value;
		}
	}

	// Tipsを固定するフラグ.
	private bool isFixTipsID = false;
	/// <summary>
	/// When true, the tip whose ID equals TipsID is shown instead of rotating or picking at random.
	/// </summary>
	public static bool IsFixTipsID {
		get {
			return TransitionTipsConfig.Instance.isFixTipsID;
		}
		set {
			TransitionTipsConfig.Instance.isFixTipsID = value;
		}
	}

	/// <summary>
	/// Used only while IsFixTipsID is true and matched against TipsMasterEntry.ID.
	/// </summary>
	private uint tipsID = 1;
	public static uint TipsID {
		get {
			return TransitionTipsConfig.Instance.tipsID;
		}
		set {
			TransitionTipsConfig.Instance.tipsID = value;
		}
	}
}
}
