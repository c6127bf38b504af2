/*
 * Wraps TutorialDirector so battle code can call tutorial hooks whether or not a tutorial is
 * running; each method first checks that the director exists. Initialize registers the two
 * input-restriction actions from BattlePhaseCommand, and Destroy unregisters the same two IDs.
 */
using UnityEngine;
using static Landetix.Dao.MasterData.TutorialProcess;
using Landetix.GameComponent.Tutorial;

/// <summary>
///  バトルチュートリアルUtil関数
/// </summary>
namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// バトルチュートリアルUtil. チュートリアル対応でインスタンスが存在しない場合は処理を流さないようにする.
	/// </summary>
	public static class BattleTutorialUtil
	{
		/// <summary>
		/// チュートリアルシングルトンが存在するかどうか確認します
		/// </summary>
		private static bool CheckTutorialExist(bool onDestroyCheck=false)
		{
			// Destroy passes true and checks IsInstanceExist, while every other caller reads
			// Instance and tests it for null.
			if(onDestroyCheck){
				if(TutorialDirector.IsInstanceExist){
					return true;
				}
			} else if(TutorialDirector.Instance != null) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// Initialize this instance.
		/// </summary>
		public static void Initialize()
		{
			if(CheckTutorialExist()) {
				TutorialDirector.Instance.RegisterTutorialAction(TutorialActionID.SetEnableOnlySkillInput, BattlePhaseCommand.SetOnlySkillInputTutorialAction);
				TutorialDirector.Instance.RegisterTutorialAction(TutorialActionID.SetEnableOnlyNormalInput, BattlePhaseCommand.SetOnlyNormalInputTutorialAction);
			}

		}

		/// <summary>
		/// Destroy this instance.
		/// </summary>
		public static void Destroy()
		{
			if(CheckTutorialExist(true)) {
				TutorialDirector.Instance.UnregisterTutorialAction(TutorialActionID.SetEnableOnlySkillInput);
				TutorialDirector.Instance.UnregisterTutorialAction(TutorialActionID.SetEnableOnlyNormalInput);
			}
		}

		/// <summary>
		/// Tries the progress.
		/// </summary>
		/// <param name="tutorialFlowTrigger">Tutorial flow trigger.</param>
		public static void TryProgress(TutorialFlowTrigger tutorialFlowTrigger, System.Action callback = null)
		{
			if(CheckTutorialExist()) {
				TutorialDirector.Instance.TryProgress(tutorialFlowTrigger, callback);
			} else {
				// With no tutorial the callback runs at once, so work chained on it still goes
				// ahead outside tutorials.
				if(callback != null) {
					callback();
				}
			}
		}

		/// <summary>
		/// バトル開始時に必要なチュートリアル処理
		/// </summary>
		/// <param name="tutorialID">Tutorial I.</param>
		public static void PrepareFirstTime(TutorialID tutorialID)
		{
			if(CheckTutorialExist()) {
				TutorialDirector.Instance.PrepareFirstTime(tutorialID);
			}
		}
	}
}
