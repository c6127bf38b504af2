/*
 * Shows up to three popups in turn after a rank-up, driven by a small state machine. The order is
 * the rank popup, then a skill popup if a skill's RequiredRank equals the new rank, then a lot
 * popup if any facility panel unlocks at that rank, and finally the object destroys itself. Init
 * must be called first, because until then stateMachine is null and both Update and ChangeState do
 * nothing. In Enter, each popup state instantiates its prefab under this object and anchors it to
 * the given UI root. In Execute, it polls every frame until the popup compares equal to null,
 * which is Unity's check for a destroyed object, and then picks the next state.
 */
namespace Landetix.GameComponent.Common
{
	using UnityEngine;
	using System;
	using System.Collections.Generic;
	using TeldaRel.Transaction;
	using Landetix.Dao.MasterData;
	using Landetix.GameComponent.City;
	using Landetix.GameComponent.Hud;
	using Landetix.Model.City;
	using Landetix.GameComponent.Common.UI;
	using Landetix.GameComponent.Tutorial;

	public class RankUpPopupController : GameBehaviour
	{
		/// <summary>
		/// ランクアップで表示するポップアップのprefab
		/// </summary>
		[SerializeField]
		private GameObject rankPopup = null;
		[SerializeField]
		private GameObject lotPopup = null;
		[SerializeField]
		private GameObject skillPopup = null;
		
		/// <summary>
		/// ステートのリスト
		/// </summary>
		private List<Landetix.GameComponent.Common.State<RankUpPopupController>> stateList = null;
		/// <summary>
		/// ステートマシン実行用のインスタンス
		/// </summary>
		private StateMachine<RankUpPopupController> stateMachine = null;
		
		/// <summary>
		/// ランク
		/// </summary>
		private int rank = 0;
		
		/// <summary>
		/// ルートのTransform
		/// </summary>
		private Transform uiRootTransform = null;
		
		/// <summary>
		/// アンロックされたスキル
		/// </summary>
		private WarFieldSkillMasterEntry unlockedSkill = null;
		
		/// <summary>
		/// 解放されるクジがあることを表すフラグ。
		/// 要素数が0ならfalse、要素数が1以上ならtrue。
		/// </summary>
		private bool hasUnlockedLot = false;

		/// <summary>
		/// Only the count of unlocked lots is kept. Find returns the first skill whose RequiredRank
		/// equals rank, or null, so at most one skill popup is shown.
		/// </summary>
		public void Init(int rank, Transform uiRootTransform)
		{
			this.rank = rank;
			this.uiRootTransform = uiRootTransform;
			
			// モデル取得
			CityModel cityModel = Landetix.Model.ModelFacade.Get<CityModel>();
			
			// アンロックされたクジのリストの取得
			List<FacilityPanelMasterEntry> lotList = cityModel.GetUnlockedFacilityPanelMaster(rank);
			this.hasUnlockedLot = lotList.Count > 0;
			
			// アンロックされたスキルの取得
			WarFieldSkillMaster skillMaster =
				HeapManager.Get(typeof(WarFieldSkillMaster).ToString()) as WarFieldSkillMaster;
			
			List<WarFieldSkillMasterEntry> warFieldSkillMasterList = skillMaster.Entries<WarFieldSkillMasterEntry>();
			unlockedSkill = warFieldSkillMasterList.Find((warFieldSkillMaster) =>
			{return warFieldSkillMaster.RequiredRank == this.rank;});
			
			// ステートリストの作成
			stateList = new List<State<RankUpPopupController>>();
			stateList.Add(new StateRankPopup());
			stateList.Add(new StateSkillPopup());
			stateList.Add(new StateLotPopup());
			stateList.Add(new StateEnd());
			
			// ステートマシン生成
			stateMachine = new StateMachine<RankUpPopupController>(this);
			
			ChangeState(State.RankPopup);
		}
		
		private void ChangeState(State state)
		{
			if (stateMachine == null)
			{
				return;
			}
			
			// This step does nothing if Init has not yet created the state machine.
			stateMachine.ChangeState(stateList[(int)state]);
		}
		
		void Update()
		{
			if (stateMachine == null)
			{
				return;
			}
			
			stateMachine.Update();
		}

		/// <summary>
		/// Each value is an index into stateList.
		/// </summary>
		private enum State
		{
			RankPopup = 0,
			SkillPopup = 1,
			LotPopup = 2,
			End = 3,
		}
		
		private class StateRankPopup : State<RankUpPopupController>
		{
			private GameObject popup = null;
			
			public override void Enter(RankUpPopupController owner)
			{
				// ポップアップの生成
				popup = UnityEngine.Object.Instantiate<GameObject>(owner.rankPopup);
				popup.transform.parent = owner.gameObject.transform;
				popup.transform.position = Vector3.zero;
				popup.transform.localScale = Vector3.one;
				// NGUITools.SetLayer moves the popup and its children onto the controller's layer,
				// so the same camera renders them.
				NGUITools.SetLayer(popup, owner.gameObject.layer);
				
				RankUpRankPopup rankUpRankPopup = popup.GetComponent<RankUpRankPopup>();
				rankUpRankPopup.Rank = owner.rank;
				rankUpRankPopup.SetAnchor(owner.uiRootTransform);
				rankUpRankPopup.LateOpen(null);
				
				TutorialDirector director = TeldaRel.Singleton<TutorialDirector>.Instance;
				// The first-time tutorial is prepared and advanced when the rank popup opens, not
				// when the whole sequence finishes.
				director.PrepareFirstTime(TutorialID.FirstHonorRankUp);
				director.TryProgress(TutorialProcess.TutorialFlowTrigger.RankUp, null);
			}

			public override void Execute(RankUpPopupController owner)
			{
				// Here popup becomes null once the instantiated popup has been destroyed. For
				// example, a rank with a skill but no lot goes RankPopup, then SkillPopup, then
				// End.
				if (popup == null)
				{
					// スキルが解放されていたらスキルポップ、クジが解放されていたらクジポップ、どちらもなければ終了
					if (owner.unlockedSkill != null)
					{
						owner.ChangeState(State.SkillPopup);
					}
					else if (owner.hasUnlockedLot)
					{
						owner.ChangeState(State.LotPopup);
					}
					else
					{
						owner.ChangeState(State.End);
					}
				}
			}
		}
		
		private class StateSkillPopup : State<RankUpPopupController>
		{
			private GameObject popup = null;
			
			public override void Enter(RankUpPopupController owner)
			{
				// ポップアップの生成
				popup = UnityEngine.Object.Instantiate<GameObject>(owner.skillPopup);
				popup.transform.parent = owner.gameObject.transform;
				popup.transform.position = Vector3.zero;
				popup.transform.localScale = Vector3.one;
				NGUITools.SetLayer(popup, owner.gameObject.layer);
				
				RankUpSkillPopup rankUpSkillPopup = popup.GetComponent<RankUpSkillPopup>();
				rankUpSkillPopup.SetAnchor(owner.uiRootTransform);
				
				// The skill comes from the Init lookup. This state is reached only when that
				// lookup was not null.
				rankUpSkillPopup.SkillMaster = owner.unlockedSkill;
				
				rankUpSkillPopup.LateOpen(null);
			}
			
			public override void Execute(RankUpPopupController owner)
			{
				if (popup == null)
				{
					// クジが解放されていたらクジポップ、なければ終了
					if (owner.hasUnlockedLot)
					{
						owner.ChangeState(State.LotPopup);
					}
					else
					{
						owner.ChangeState(State.End);
					}
				}
			}
		}
		
		private class StateLotPopup : State<RankUpPopupController>
		{
			private GameObject popup = null;
			
			public override void Enter(RankUpPopupController owner)
			{
				// ポップアップの生成
				popup = UnityEngine.Object.Instantiate<GameObject>(owner.lotPopup);
				popup.transform.parent = owner.gameObject.transform;
				
				popup.transform.position = Vector3.zero;
				popup.transform.localScale = Vector3.one;
				NGUITools.SetLayer(popup, owner.gameObject.layer);
				
				// The lot popup is reached only through the base GameDialogBase component, so any
				// type of dialog prefab works here.
				GameDialogBase rankUpLotPopup = popup.GetComponent<GameDialogBase>();
				rankUpLotPopup.SetAnchor(owner.uiRootTransform);
				rankUpLotPopup.LateOpen(null);
			}

			public override void Execute(RankUpPopupController owner)
			{
				if (popup == null)
				{
					owner.ChangeState(State.End);
				}
			}
		}
		
		private class StateEnd : State<RankUpPopupController>
		{
			public override void Execute(RankUpPopupController owner)
			{
				// StateEnd has no Enter logic. Its first Execute removes the controller and every
				// popup parented under it.
				UnityEngine.Object.Destroy(owner.gameObject);
			}
		}
	}
}
