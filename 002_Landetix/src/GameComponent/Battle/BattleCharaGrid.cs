/*
 * Builds and drives one side's battle character button grid. Initialize turns the unit's
 * characters into buttons in an NGUI UIGrid, padding with hidden dummy buttons up to five cells,
 * and keys them all in one dictionary that the other methods read. Taps arrive through
 * OnCharaSelect, which toggles a character onto or off one of three stage slots held in DeployInfo
 * records and raises deploy or undeploy events. Once the stage is full, it reports side A's lineup
 * to the battle operator. Targeting callbacks, attribute-match hints against the facing enemy and
 * slide-in animations share the same dictionary and skip inactive buttons. Initialize must run
 * first, because the dictionary, unit and grid are set there.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Landetix.Model.Battle;

namespace Landetix.GameComponent.Battle
{
	public class BattleCharaGrid : BattleCharaStatusManagerBase 
	{
		/// <summary>
		/// Controls whether the buttons accept input. It starts true, so the SetSelectable(false)
		/// call in Initialize reaches every button on the first build.
		/// </summary>
		public bool IsSelectable { get { return isSelectable; } }

		/// <summary>
		/// Tracks the Show/Hide state only. Those methods use it to skip repeated calls and to turn
		/// the attribute-match hints on or off.
		/// </summary>
		public bool IsHidden { get { return isHidden; } }

		protected UIGrid UIGrid { get { return uiGrid; } }

		/// <summary>
		/// Subclasses override this to limit taps to skill or normal input. The default allows
		/// both; see IsAvaliableInputMode.
		/// </summary>
		protected virtual InputMode CurrentInputMode { get { return InputMode.Normal; } }

		/// <summary>
		/// When set, PostProcessOneTurn keeps the staged characters instead of popping them all at
		/// turn end.
		/// </summary>
		public bool DisableUnstageAllAtTurnEnd
		{
			get { return disableUnstageAllAtTurnEnd; }
			set { disableUnstageAllAtTurnEnd = value; }
		}

		//------ private and protected variables -----------------------------------------
		[SerializeField]
		private GameObject				charaGrid;

		[SerializeField]
		protected GameObject			charaButtonPrefab;

		[SerializeField]
		private GameObject				animationRoot;

		/// <summary>
		/// Keyed by battle chara ID for real buttons and by a negative dummyKey for padding
		/// buttons. GetDeployInfo treats any negative ID as unstaged, so dummy keys never match a
		/// stage slot.
		/// </summary>
		private Dictionary<int, BattleCharaGridContent> charaButtons;
		private IBattleUnit				battleUnit;
		/// <summary>
		/// Holds the three stage slots for positions 0, 1 and 2. It is created once and not rebuilt
		/// by ReInitialize.
		/// </summary>
		private List<DeployInfo>		deployInfoList;

		private bool					isSelectable = true;
		private bool					isHidden;
			
		private UIGrid					uiGrid;

		private bool					disableUnstageAllAtTurnEnd;
		/// <summary>
		/// Remembered so that buttons created later pick up the same forced-disable state in
		/// OnSetupCharaButton.
		/// </summary>
		private bool					isForceDisableTouchInput;

		//------ public method -----------------------------------------
		public void Initialize(IBattleUnit unit)
		{
			uiGrid = charaGrid.GetComponent<UIGrid>();
			// Smooth animation is off while the buttons are built and repositioned, so the first
			// layout snaps into place. It is turned back on only at the end.
			uiGrid.animateSmoothly = false;
			charaButtons = new Dictionary<int, BattleCharaGridContent>();
			battleUnit = unit;
			List<IBattleChara> arrangeCharas =GetArrangeCharas();
			// Pre-incremented for each padding slot, so the first dummy gets index 1 and key -1.
			// CreateDummyCharaButton rejects 0, which would give a non-negative key.
			int dummyIndex = 0;
			// Records each button's cell order in the arranged list. SetFightFormation later uses
			// it to restore the unselected order.
			int unselectPos = 0;
			foreach( IBattleChara chara in arrangeCharas )
			{
				if (chara == null)
				{
					CreateDummyCharaButton(++dummyIndex, unselectPos);
				}
				else
				{
					CreateCharaButton(chara, unselectPos);
				}
				++unselectPos;
			}
			// Real buttons were created with CanReceiveInput set to the current IsSelectable. This
			// call locks them, and it is a no-op when the grid is already unselectable.
			SetSelectable(false);

			CreateDeployInfo();

			// Lays out the buttons in cell order first. ConnectEvents and the subclass hook run
			// only after every button exists.
			uiGrid.Reposition();
			ConnectEvents();
			OnInitialize();
			uiGrid.animateSmoothly = true;
		}

		/// <summary>
		/// Tears down all buttons and rebuilds them from the given unit. Events are disconnected
		/// before Initialize reconnects them, so handlers are not registered twice. Stage slots
		/// survive, but each deleted character's slot is cleared in DeleteCharaButton.
		/// </summary>
		public void ReInitialize(IBattleUnit unit)
		{
			// ダミーボタンを全て削除
			List<BattleCharaGridContent> dummyButtons = GetDummyButtons();
			foreach( BattleCharaGridContent content in dummyButtons )
			{
				DeleteDummyCharaButton(content);
			}

			// 通常ボタンを全て削除
			List<IBattleChara> charas = new List<IBattleChara>();
			// The characters are collected first because DeleteCharaButton removes entries from
			// charaButtons, and changing a dictionary while enumerating it throws.
			foreach( BattleCharaGridContent content in charaButtons.Values )
			{
				charas.Add( content.GetBattleChara() );
			}

			foreach( IBattleChara chara in charas)
			{
				DeleteCharaButton(chara);
			}

			// Event
			DisconnectEvents();

			// chara grid をリセットしてから初期化
			Initialize(unit);
			this.gameObject.SetActive(true);
		}

		public void ReOpen(Action onFinished)
		{
			StartCoroutine(ReOpenAnime(onFinished));
		}

		/// <summary>
		/// Hides every active button, slides each one in 0.05 seconds after the previous one, then
		/// waits until every tween has reported finishing before calling onFinished. With no active
		/// buttons, onFinished runs at once.
		/// </summary>
		private IEnumerator ReOpenAnime(Action onFinished)
		{
			List<BattleCharaGridContent> contents = GetCharaButtonList();
			foreach (BattleCharaGridContent content in contents)
			{
				UIWidget uiWidget = content._SlideRoot.GetComponent<UIWidget>();
				if (uiWidget != null)
				{
					uiWidget.alpha = 0;
				}
			}
			// Side A buttons start 50 units below their resting spot and other sides start 50
			// units above. Example: side A gives a start height of 50 * -1 = -50.
			var slideScale = GetSide() == Side.A ? -1f : 1f;
			if (contents.Count > 0)
			{
				int toFinishCount = contents.Count;
				int finishedCount = 0;
				foreach (BattleCharaGridContent content in contents)
				{
					this.SlideIn(content._SlideRoot, 0.3f, 50*slideScale, 
								()=>{
									finishedCount++;
								});
					yield return new WaitForSeconds(0.05f);
				}


				// The counter is raised by each tween's finish callback. This loop yields one
				// frame at a time until all tweens have ended.
				while(finishedCount < toFinishCount)
				{
					yield return null;
				}
			}
			onFinished();
		}

		/// <summary>
		/// Asks each active button to recover. The sound effect plays once if at least one
		/// RecoverAll call reports a change, not once per button.
		/// </summary>
		public void RecoveryAll()
		{
			bool isPlaySe = false;
			List<BattleCharaStatusBase> charas = GetAllStatusBase();
			foreach (BattleCharaStatusBase chara in charas)
			{
				if (chara.RecoverAll())
				{
					isPlaySe = true;
				}
			}
			if (isPlaySe)
			{
				BattleSoundUtil.PlaySE("BattleSkillRepairSE", "SkillRecovery");
			}
		}

		/// <summary>
		/// Snaps the target to the given height and tweens it back to its local origin while fading
		/// alpha to 1 over the same duration. Because ignoreTimeScale is false, both tweens follow
		/// Time.timeScale, so pausing the game scale also pauses the slide. The callback fires when
		/// the position tween ends.
		/// </summary>
		protected void SlideIn(GameObject target, float duration, float height, Action finishCallback)
		{
			target.transform.localPosition = new Vector3(0, height, 0);
			TweenPosition pos = TweenPosition.Begin(target, duration, Vector3.zero);
			pos.ignoreTimeScale = false;
			pos.onFinished.Add(new EventDelegate(delegate
			{
				finishCallback();
			}));
			TweenAlpha alpha = TweenAlpha.Begin(target, duration, 1);
			alpha.ignoreTimeScale = false;
		}
		//------ protected method -----------------------------------------

		protected virtual void OnInitialize()
		{
			
		}
		
		//------ private method -----------------------------------------

		private BattleCharaGridContent CreateCharaButton( IBattleChara chara, int unselectPos )
		{
			// Real buttons are active, unlike dummies. Only active buttons appear in
			// GetCharaButtonList and GetAllStatusBase.
			GameObject objCharaButton = NGUITools.AddChild(charaGrid, charaButtonPrefab);
			objCharaButton.SetActive (true);
			BattleCharaGridContent charaButton = objCharaButton.GetComponent<BattleCharaGridContent> ();
			charaButton.UnselectPos = unselectPos;
			SetupCharaButton (charaButton, chara);
			return charaButton;
		}
		
		private void CreateDummyCharaButton(int index, int unselectPos)
		{
			if (index <= 0)
			{
				throw new System.Exception(string.Format("index[{0}] for dummy button must be positive", index));
			}

			GameObject objCharaButton = NGUITools.AddChild(charaGrid, charaButtonPrefab);
			// Dummy buttons stay inactive and have no character. They are skipped by every
			// active-only loop and only hold a place in the arranged order.
			objCharaButton.SetActive (false);
			BattleCharaGridContent charaButton = objCharaButton.GetComponent<BattleCharaGridContent>();
			charaButton.UnselectPos = unselectPos;
			charaButton.dummyKey = index * -1;
			charaButtons.Add(charaButton.dummyKey, charaButton);
		}

		/// <summary>
		/// Does nothing for non-dummy buttons. Detaching the transform and removing it from the
		/// grid's child list keeps Reposition from laying out a destroyed object before Destroy
		/// takes effect at frame end.
		/// </summary>
		protected void DeleteDummyCharaButton(BattleCharaGridContent content)
		{
			if (content.IsDummy)
			{
				charaButtons.Remove(content.dummyKey);

				content.transform.parent = null;
				BetterList<Transform> childList = this.UIGrid.GetChildList();
				childList.Remove(content.transform);

				content.gameObject.SetActive(false);
				GameObject.Destroy(content.gameObject);
			}
		}

		protected void DeleteCharaButton( IBattleChara chara )
		{
			if (chara == null)
			{
				Debug.LogError("chara is null");
				return;
			}

			// A missing button is logged and ignored, so deleting an unknown or already deleted
			// character does not throw.
			BattleCharaGridContent charaButton = GetCharaButton( chara.GetId() );
			if ( charaButton == null ) 
			{
				Debug.LogError( string.Format("Could not find BattleCharaSelectorButton for [IBattleChara ID:{0}].in DeleteCharaButton()", chara.GetId() ) );
				return;
			}
			charaButtons.Remove( chara.GetId() );
			
			charaButton.transform.parent = null;
			BetterList<Transform> childList = this.UIGrid.GetChildList();
			childList.Remove(charaButton.transform);

			charaButton.gameObject.SetActive(false);
			GameObject.Destroy(charaButton.gameObject);

			// This still runs on the component after Destroy, because Unity destroys objects only
			// at the end of the frame.
			charaButton.SetUnselectedDirect();

			// Frees the character's stage slot so a rebuilt grid does not keep a staged ID without
			// a button.
			if (GetDeployInfo(chara.GetId()) != null)
			{
				ClearDeployInfo(chara.GetId());
			}
		}

		protected void SetupCharaButton( BattleCharaGridContent charaButton, IBattleChara chara )
		{
			charaButton.Initialize( chara );
			// Gives the button a way to fetch the active button list on demand instead of holding
			// a copy.
			charaButton.FuncGetButtonList = GetCharaButtonList;
			// Dictionary.Add throws on a duplicate key, so each character ID may have only one
			// button.
			charaButtons.Add( chara.GetId(), charaButton );
			OnSetupCharaButton(charaButton, chara);
		}
			
		protected virtual void OnSetupCharaButton(BattleCharaGridContent content, IBattleChara chara)
		{
			content.ForceDisableInput = isForceDisableTouchInput;
			content.CanReceiveInput = IsSelectable;
		}

		protected List<BattleCharaGridContent> GetCharaButtonList()
		{
			List<BattleCharaGridContent> charaButtons = new List<BattleCharaGridContent>();
			foreach( BattleCharaGridContent chara in this.charaButtons.Values )
			{
				if (!chara.gameObject.activeSelf) continue;

				charaButtons.Add( chara );
			}
			return charaButtons;
		}
		
		/// <summary>
		/// Order: drop characters dead from the start, sort by SlotID, move the leader to the
		/// front, zigzag-reverse side B against the CPU, then pad to five cells with nulls. The
		/// padding alternates between end and front; for example, three characters give two nulls,
		/// one appended and one prepended, which roughly centres them. With five or more
		/// characters, emptyNum is zero or negative and no padding is added.
		/// </summary>
		protected List<IBattleChara> GetArrangeCharas()
		{
			List<IBattleChara> arrangedCharas = battleUnit.GetCharasIF();

			// 倒されてるキャラを取り除く
			arrangedCharas.RemoveAll(x => x.IsDeadFromFirst());
			// SlotID順で並び変え
			arrangedCharas.Sort((a, b) => 
			{
				if (a == b) return 0;
				return a.SlotID - b.SlotID;
			});
			// リーダーを 0番目に
			IBattleChara leader = arrangedCharas.Find(x => x.IsLeader());
			// With no leader, the list keeps its SlotID order.
			if (leader != null)
			{
				arrangedCharas.Remove(leader);
				arrangedCharas.Insert(0, leader);
			}

			// VS CPUでは、B側のキャラの位置を逆にし、UIGridのリサイズのアニメーションが右から逆に移動していくように
			if (BattleSceneSingletonBase<BattleGameInfo>.Instance != null &&
				!BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.IsAnotherPlayerBattleType &&
				battleUnit.GetSide() == Side.B)
			{
				// Even indexes are appended and odd ones prepended. Example: [L, a, b, c] becomes
				// [L], then [a, L], then [a, L, b], then [c, a, L, b].
				var tmpCharas = new List<IBattleChara>(arrangedCharas);
				arrangedCharas.Clear();
				for (int i = 0; i < tmpCharas.Count; i++)
				{
					if (i % 2 == 0)
					{
						arrangedCharas.Add(tmpCharas[i]);
					}
					else
					{
						arrangedCharas.Insert(0, tmpCharas[i]);
					}
				}
			}

			// Gridのセルを確保
			int emptyNum = 5 - arrangedCharas.Count;
			for (int i = 0; i < emptyNum; i++)
			{
				if (i % 2 == 0)
				{
					arrangedCharas.Add(null);
				}
				else
				{
					arrangedCharas.Insert(0, null);
				}
			}


			return arrangedCharas;
		}

		/// <summary>
		/// Applies to active buttons now and stores the flag for buttons created later.
		/// </summary>
		public void ForceDisableTouchInput(bool isDisable)
		{
			List<BattleCharaStatusBase> charas = GetAllStatusBase();
			foreach (BattleCharaStatusBase chara in charas)
			{
				var content = chara as BattleCharaGridContent;
				if (content == null)
				{
					Debug.LogError("content is null");
					continue;
				}
				content.ForceDisableInput = isDisable;
			}
			isForceDisableTouchInput = isDisable;
		}

		//------ public function -----------------------------------------
		public override void PreProcessOneTurn()
		{
			base.PreProcessOneTurn();
		}
		
		public override void PostProcessOneTurn()
		{
			// ステージを空にする
			if(!DisableUnstageAllAtTurnEnd) 
				UnStageAll();
			
			base.PostProcessOneTurn();
		}
		
		/// <summary>
		/// Only active buttons are returned, so dummy buttons are never included.
		/// </summary>
		public override List<BattleCharaStatusBase> GetAllStatusBase()
		{
			List<BattleCharaStatusBase> statusList = new List<BattleCharaStatusBase>();
			foreach( BattleCharaGridContent charaButton in charaButtons.Values )
			{
				if (!charaButton.gameObject.activeSelf) continue;

				BattleCharaStatusBase result = charaButton as BattleCharaStatusBase;
				if (result != null)
				{
					statusList.Add(result);
				}
			}
			return statusList;
		}
		
		/// <summary>
		/// Friend squads map to side A and all others to side B. A null squad is logged and treated
		/// as side A.
		/// </summary>
		private Side GetSquadSide(BattleSquad squad)
		{
			if (squad == null)
			{
				Debug.LogError("squad is null");
				return Side.A;
			}
			else
			{
				return squad.IsFriend ? Side.A : Side.B;
			}
		}
		
		/// <summary>
		/// Returns null for squads on the other side, which lets the targeting handlers ignore
		/// enemies.
		/// </summary>
		protected override BattleCharaStatusBase GetCharaStatusBaseFromSquad(BattleSquad squad)
		{
			Side squadSide = GetSquadSide(squad);
			if (squadSide != GetSide())
			{
				return null;
			}
			
			IBattleChara chara = BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.GetCharaIF(squad.SquadIndex, squadSide);

			return GetCharaStatusBaseFromPosChara(chara);
		}

		protected override BattleCharaStatusBase GetCharaStatusBaseFromPosChara(IBattleChara chara)
		{
			if (chara == null)
			{
				return null;
			}
			if (chara.GetSide() != GetSide())
			{
				return null;
			}
			BattleCharaGridContent charaButton = GetCharaButton(chara.GetId());
			if (charaButton == null)
			{
				return null;
			}
			return charaButton;
		}

		public override Side GetSide()
		{
			if (battleUnit == null)
				throw new System.Exception("battleUnit is null");
			
			return battleUnit.GetSide();
		}
		
		/// <summary>
		/// True as soon as one active button is playing its death animation. The loop stops at the
		/// first match.
		/// </summary>
		public override bool IsThereAnyDeadAnimation { get 
			{
				bool isThere = false;
				foreach( BattleCharaGridContent content in charaButtons.Values )
				{
					if (!content.gameObject.activeSelf) continue;

					if(content.IsDeadAnimation)
					{
						isThere = true;
						break;
					}
				}
				return isThere;
			} 
		}

		public void UpdateSkillAvailableEffect()
		{
			foreach( BattleCharaGridContent charaButton in charaButtons.Values )
			{
				if (!charaButton.gameObject.activeSelf) continue;

				charaButton.UpdateSkillAvailableEffect();
			}
		}
		
		/// <summary>
		/// The callback runs synchronously in both branches. When already visible, the hint refresh
		/// is skipped.
		/// </summary>
		public void Show(float time, Action callback)
		{
			if (!isHidden)
			{
				if (callback != null)
					callback();
				return;
			}
			
			UpdateTargetAttirbuteMatch();
			
			isHidden = false;
			if (callback != null)
				callback();
		}

		/// <summary>
		/// Clears the attribute-match hints before marking the grid hidden. A second call only runs
		/// the callback.
		/// </summary>
		public void Hide(float time, Action callback)
		{
			if (isHidden)
			{
				if (callback != null)
					callback();
				return;
			}
			
			ClearTargetAttirbuteMatch();
			
			isHidden = true;
			if (callback != null)
				callback();
		}
		
		/// <summary>
		/// Returns null instead of throwing for unknown IDs. Callers check the result.
		/// </summary>
		protected BattleCharaGridContent GetCharaButton( int battleCharaId )
		{
			if (!charaButtons.ContainsKey( battleCharaId ))
				return null;
			
			BattleCharaGridContent charaButton = charaButtons[ battleCharaId ];
			return charaButton;
		}
		
		protected List<BattleCharaGridContent> GetDummyButtons()
		{
			List<BattleCharaGridContent> dummyButtons = new List<BattleCharaGridContent>();
			foreach( BattleCharaGridContent charaButton in charaButtons.Values )
			{
				if (charaButton.IsDummy)
				{
					dummyButtons.Add(charaButton);
				}
			}

			// Sorted by ascending dummyKey. Keys are negative, so -3, -2, -1 puts the most
			// recently created dummy first.
			dummyButtons.Sort((x, y) => 
			{
				if (x == y) return 0;
				return x.dummyKey - y.dummyKey;
			});

			return dummyButtons;
		}

		/// <summary>
		/// Finds the stage slot the next tap would fill, looks up the side B character facing that
		/// position, and shows its attribute match on the buttons. With no next slot or no facing
		/// enemy, the hints are cleared.
		/// </summary>
		public void UpdateTargetAttirbuteMatch()
		{
			IBattleChara targetChara = null;
			DeployInfo currentPushIndex = GetCurrentPushIndex();
			if (currentPushIndex != null)
			{
				IOneTurnCharaOrder deployInfo = BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.GetPlayerIF(Side.B).DeploymentInfoIF;
				if (deployInfo != null)
				{
					int targetIndex = BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.GetTargetFacePos(currentPushIndex.pos, Side.B);
					IDeploymentInfo target = deployInfo.FindIF(targetIndex);
					if (target != null)
					{
						targetChara = target.CharaIF;
					}
				}
			}
			
			if (targetChara != null)
			{
				ShowTargetAttirbuteMatch(targetChara.GetAttribute());
			}
			else
			{
				ClearTargetAttirbuteMatch();
			}
		}
		
		/// <summary>
		/// Staged characters lose the hint and unstaged ones show it, since only unstaged
		/// characters can still be chosen against that target.
		/// </summary>
		private void ShowTargetAttirbuteMatch(PawnAttribute attribute)
		{
			foreach( BattleCharaGridContent charaButton in charaButtons.Values )
			{
				if (!charaButton.gameObject.activeSelf) continue;

				if (GetDeployInfo(charaButton.GetBattleChara().GetId()) != null)
				{
					charaButton.ClearAttributeMatch();
				}
				else
				{
					charaButton.ShowAttributeMatch(attribute);
				}
			}
		}
		
		private void ClearTargetAttirbuteMatch()
		{
			foreach( BattleCharaGridContent charaButton in charaButtons.Values )
			{
				if (!charaButton.gameObject.activeSelf) continue;
				
				charaButton.ClearAttributeMatch();
			}
		}

		/// <summary>
		/// Unlike most loops here, this one also visits inactive dummy buttons. Only the button
		/// whose character equals focusChara is marked focused; a null focusChara clears focus
		/// everywhere.
		/// </summary>
		public void OnOpenSimpleCharaDetail(IBattleChara focusChara)
		{
			foreach( BattleCharaGridContent charaButton in charaButtons.Values )
			{
				charaButton.ShowClanMark();
				
				if (focusChara != null && charaButton.GetBattleChara() == focusChara)
				{
					charaButton.IsFocusOnSimpleCharaDetail = true;
					continue;
				}

				charaButton.IsFocusOnSimpleCharaDetail = false;
			}
		}

		public void OnCloseSimpleCharaDetail()
		{
			foreach( BattleCharaGridContent charaButton in charaButtons.Values )
			{
				charaButton.HideClanMark();
				charaButton.IsFocusOnSimpleCharaDetail = false;
			}
		}

		/// <summary>
		/// Returns the stage position 0 to 2, or -1 when the character is not staged.
		/// </summary>
		protected int GetDeployPos(int battleCharaId)
		{
			var deployInfo = GetDeployInfo(battleCharaId);
			if (deployInfo == null)
			{
				return -1;
			}
			return deployInfo.pos;
		}
						
		/// <summary>
		/// Returns early when the value is unchanged, so the per-button hook does not run again.
		/// Only active buttons are updated; inactive ones pick up the value through
		/// OnSetupCharaButton when set up.
		/// </summary>
		public void SetSelectable( bool isSelectable )
		{
			// No changes
			if (this.isSelectable == isSelectable)
				return;
			
			this.isSelectable = isSelectable;
			
			List<BattleCharaStatusBase> charas =GetAllStatusBase();
			foreach( BattleCharaStatusBase chara in charas )
			{
				var content = chara as BattleCharaGridContent;
				if (content == null)
				{
					Debug.LogError("content is null");
					continue;
				}
				OnSetSelectable(content, isSelectable);
			}
		}

		protected virtual void OnSetSelectable(BattleCharaGridContent content, bool isSelectable)
		{
			content.CanReceiveInput = isSelectable;
		}
		
		/// <summary>
		/// Returns the button only if the grid is selectable, the input mode allows this tap, the
		/// button exists and its character is alive. Otherwise it returns null.
		/// </summary>
		private BattleCharaGridContent CheckInputAcceptable(int battleCharaId, bool isSkill)
		{
			// Cannot Select
			if ( !IsSelectable )
				return null;
			
			if (!IsAvaliableInputMode(battleCharaId, isSkill))
				return null;
			
			// 入力済みのインデックス格納
			BattleCharaGridContent charaButton = GetCharaButton( battleCharaId );
			if ( charaButton == null ) {
				Debug.LogError( "failed to get chara button" );
				return null;
			}
			
			IBattleChara selectedChara = charaButton.GetBattleChara();
			
			if ( !selectedChara.IsAlive() )
				return null;

			return charaButton;
		}

		/// <summary>
		/// Shows only the skill-input effect on an acceptable button. It does not stage or unstage
		/// anything.
		/// </summary>
		public void OnCharaSelectSkillInputEffect(int battleCharaId, bool isSkill)
		{
			BattleCharaGridContent charaButton = CheckInputAcceptable(battleCharaId, isSkill);
			if (charaButton == null)
			{
				return;
			}
			charaButton.ShowSkillInputedEffectDirect();
		}

		/// <summary>
		/// A tap toggles the character: a staged character is popped and starts blinking as
		/// selectable again, and an unstaged one is pushed into the next slot and stops blinking.
		/// Taps are ignored while the stage is full or while the simple character detail window is
		/// open. A tap that fills the stage reports the selection.
		/// </summary>
		public void OnCharaSelect( int battleCharaId, bool isSkill )
		{
			// Force select completed
			if (IsFullyStaged())
				return;

			BattleCharaGridContent charaButton = CheckInputAcceptable(battleCharaId, isSkill);
			if (charaButton == null)
			{
				return;
			}


			if (BattleSceneSingletonBase<BattleHUD>.Instance.IsSimpleCharaDetailWindowOpen)
			{
				return;
			}

			if ( GetDeployInfo(battleCharaId) != null )
			{
				// アグレッシブに整列アニメーションリセットしたりするはずなので、
				// 停止時のblink効果はこちらの側でハンドルして、整列アニメーションなどが起こったら
				// 別のやり方で再開するように変更
				PopFromStage(battleCharaId);
				
				// pop処理で、blinkは解除されているのでblinkの効果をリセット
				// すでにblink対象が存在するなら、そのblink state
				BattleCharaStatusBase.BlinkColorParams blinkInfo = null;
				// Copies the blink parameters of the first other active button still blinking, so
				// the popped button blinks in step with it. If none is blinking, a fresh blink
				// starts.
				foreach( BattleCharaGridContent otherButton in charaButtons.Values )
				{
					if (!otherButton.gameObject.activeSelf) continue;

					if (otherButton == charaButton)
					{
						// 一応すでにやってるが安全ポイ
						continue;
					}
					
					if(otherButton.CurrentBlinkParam != null)
					{
						blinkInfo = otherButton.CurrentBlinkParam;
						break;
					}
				}
				
				if(blinkInfo != null)
				{
					charaButton.SetSelectableBlink(blinkInfo);
				}
				else
				{
					charaButton.SetSelectableBlink();
				}
			}
			else
			{
				// アグレッシブに整列アニメーションリセットしたりするはずなので、
				// 停止時のblink効果はこちらの側でハンドルして、整列アニメーションなどが起こったら
				// 別のやり方で再開するように変更
				PushToStage(battleCharaId, isSkill);
				charaButton.UnsetSelectableBlink();
			}

			// The next push slot changed, so the facing enemy and the hints are recomputed.
			UpdateTargetAttirbuteMatch();

			if (IsFullyStaged())
			{
				Debug.Log("fully staged! specifying your staged charas.");
				OnSelectCompleted();
			}
		}

		/// <summary>
		/// Normal allows every tap. In both restricted modes, a character already staged with a
		/// skill cannot be tapped, so it cannot be unstaged, while one staged normally can. An
		/// unstaged character is accepted only when the tap type matches the mode: skill taps for
		/// OnlySkillInput and normal taps for OnlyNormalInput.
		/// </summary>
		private bool IsAvaliableInputMode(int battleCharaId, bool isSkill)
		{
			bool isAvaliable = true;
			switch (CurrentInputMode)
			{
			case InputMode.Normal:
				isAvaliable = true;
				break;
			case InputMode.OnlyNormalInput:
				var normalInfo = GetDeployInfo(battleCharaId);
				if (normalInfo != null)
				{
					if (normalInfo.isSkill)
					{
						isAvaliable = false;
					}
				}
				else
				{
					isAvaliable = isSkill ? false : true;
				}
				break;
			case InputMode.OnlySkillInput:
				var skillInfo = GetDeployInfo(battleCharaId);
				if (skillInfo != null)
				{
					if (skillInfo.isSkill)
					{
						isAvaliable = false;
					}
				}
				else
				{
					isAvaliable = isSkill ? true : false;
				}
				break;
			}
			return isAvaliable;
		}

		protected virtual void OnSkillInputted()
		{
		}
		
		// ステージに必要な数のキャラがあつまっていたら
		private void OnSelectCompleted()
		{
			// Sideが違う
			Side side = GetSide();
			if (side != Side.A)
			{
				return;
			}
			
			// ステージ配置通知
			List<BattleUserPlayer.CharaSelect> posList = new List<BattleUserPlayer.CharaSelect>();
			// Builds the list in position order 0, 1, 2, skipping empty slots and IDs the unit
			// cannot resolve, so the list may hold fewer than three entries.
			for ( int posIdx = 0; posIdx < 3; posIdx++ )
			{
				DeployInfo info = deployInfoList.Find(x => x.pos == posIdx);
				if (info == null || info.IsEmpty())
				{
					continue;
				}
				
				IBattleChara chara = battleUnit.GetCharaOfIF(info.battleCharaId);
				if (chara == null)
				{
					Debug.LogError(string.Format("chara is null. posIdx[{0}], battleCharaId[{1}]", posIdx, info.battleCharaId));
					continue;
				}
				BattleUserPlayer.CharaSelect posInfo = new BattleUserPlayer.CharaSelect( chara, info.isSkill, info.pos );
				posList.Add( posInfo );
			}
			BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.Operator.SpecifyUserCharaSelect(side, posList);
		}

		private void CreateDeployInfo()
		{
			// Runs only when the list does not exist yet, so calling Initialize again keeps the
			// current slots and their staged IDs.
			if (deployInfoList == null)
			{
				deployInfoList = new List<DeployInfo>();
				for (int i = 0; i < 3; i++)
				{
					deployInfoList.Add(new DeployInfo(i));
				}
			}
		}

		protected virtual void OnSelectChara(int battleCharaId, int posIndex, bool isSkill)
		{
		}

		/// <summary>
		/// Rebuilds the grid order so staged buttons sit next to each other in stage order. Every
		/// child is detached, unselected and dummy buttons are sorted by UnselectPos, and each
		/// staged button is inserted at index 1 plus its deploy position. Example: [n0, n1, n2]
		/// with staged positions 0 and 2 becomes [n0, d0, n1, n2] and then [n0, d0, n1, d2, n2].
		/// This works because the staged list is sorted by ascending position first.
		/// </summary>
		protected void SetFightFormation()
		{
			BetterList<Transform> childList = this.UIGrid.GetChildList();
			List<Transform> normalList = new List<Transform>();
			List<Transform> deployList = new List<Transform>();
			foreach (Transform child in childList)
			{
				BattleCharaGridContent childCharaButton= child.gameObject.GetComponent<BattleCharaGridContent>();
				if (childCharaButton != null && childCharaButton.IsSelected && !childCharaButton.IsDummy)
				{
					deployList.Add(childCharaButton.transform);
				}
				else
				{
					normalList.Add(childCharaButton.transform);
				}
				// Children are detached while iterating and later re-added in the new order
				// through AddChild with explicit indexes.
				child.parent = null;
			}

			normalList.Sort((a, b) =>
			{
				if (a.GetInstanceID() == b.GetInstanceID()) return 0;
				
				BattleCharaGridContent charaButton1= a.gameObject.GetComponent<BattleCharaGridContent>();
				BattleCharaGridContent charaButton2 = b.gameObject.GetComponent<BattleCharaGridContent>();

				return charaButton1.UnselectPos - charaButton2.UnselectPos;
			});

			deployList.Sort((a, b) =>
			{
				if (a == b) return 0;

				BattleCharaGridContent charaButton1= a.gameObject.GetComponent<BattleCharaGridContent>();
				BattleCharaGridContent charaButton2 = b.gameObject.GetComponent<BattleCharaGridContent>();
				int pos1 = GetDeployPos(charaButton1.GetBattleChara().GetId());
				int pos2 = GetDeployPos(charaButton2.GetBattleChara().GetId());
				return pos1 - pos2;
			});

			int lastindex = 1;
			for(int i = 0; i < deployList.Count; i++)
			{
				var deployChara = deployList[i];
				BattleCharaGridContent charaButton= deployChara.gameObject.GetComponent<BattleCharaGridContent>();
				normalList.Insert(lastindex + GetDeployPos(charaButton.GetBattleChara().GetId()), deployChara);
			}

			// Each child is re-parented and added at its index, then Reposition applies the new
			// layout.
			for (int i = 0; i < normalList.Count; i++ )
			{
				Transform child = normalList[i];
				child.parent = this.UIGrid.transform;
				this.UIGrid.AddChild(child, i);
			}

			this.UIGrid.Reposition();
		}
		
		/// <summary>
		/// Fills the slot chosen by GetCurrentPushIndex and throws if every slot is taken. It
		/// notifies the button and the subclass hook, raises a side A front-row deploy event, and
		/// for skill inputs calls OnSkillInputted afterwards.
		/// </summary>
		private void PushToStage( int battleCharaId, bool isSkill )
		{
			// ステージに空席が無い
			DeployInfo currentIndex = GetCurrentPushIndex();
			if ( currentIndex == null ) throw new UnityException( "There is no empty position on stage!" );
			
			currentIndex.Select(battleCharaId, isSkill);
			BattleCharaGridContent charaButton = GetCharaButton( battleCharaId );

			if ( charaButton != null )
				charaButton.OnSelected( currentIndex.pos, isSkill );
			else
				Debug.LogError( string.Format( "failed to GetCharaButton of battleCharaId[{0}] OnPushToStage", battleCharaId ) );
			
			OnSelectChara( battleCharaId, currentIndex.pos, isSkill );
			
			BattlePhaseCommand.SelectParam param = new BattlePhaseCommand.SelectParam();
			param.battleCharaIdx = battleCharaId;
			param.posIdx = currentIndex.pos;
			param.side = Side.A;
			param.bRear = false;
			param.isSkill = isSkill;
			BattleSceneSingletonBase<BattleEventHandler>.Instance.EventSquadDeploy(param);
			if (isSkill)
			{
				OnSkillInputted();
			}
		}
		
		/// <summary>
		/// Frees the character's slot, resets its button and raises an undeploy event for side A at
		/// the freed position.
		/// </summary>
		private void PopFromStage( int battleCharaId )
		{
			int pos = ClearDeployInfo(battleCharaId);

			BattleCharaGridContent charaButton = GetCharaButton( battleCharaId );
			if ( charaButton != null )
				charaButton.OnUnselected();
			else
				Debug.LogError( string.Format( "failed to GetCharaButton of battleCharaId[{0}] PopFromStage", battleCharaId ) );
			
			BattleSceneSingletonBase<BattleEventHandler>.Instance.EventSquadUndeploy(pos, Side.A);
		}
		
		/// <summary>
		/// Returns the freed position, or -1 with an error log when the character is not staged.
		/// isSkill is left as it was, but it is only read for occupied slots.
		/// </summary>
		public int ClearDeployInfo( int battleCharaId )
		{
			DeployInfo deployInfo = GetDeployInfo( battleCharaId );
			if ( deployInfo == null )
			{
				Debug.LogError( "The id is not staged! id=" + battleCharaId );
				return -1;
			}
			int index = deployInfo.pos;
			deployInfo.UnSelect();

			return index;
		}
		
		/// <summary>
		/// The stage counts as full at three characters, or when every living character is staged.
		/// Example: with two alive and two staged it is full, and with none alive and none staged
		/// it is also full.
		/// </summary>
		private bool IsFullyStaged()
		{
			bool isFull = false;
			int stagedNum = GetStagedCharaNum();
			isFull |= stagedNum == 3;
			isFull |= battleUnit.GetAliveCharasIF().Count == stagedNum;
			return isFull;
		}
		
		/// <summary>
		/// Pops every occupied slot, which raises one undeploy event per staged character.
		/// </summary>
		private void UnStageAll()
		{
			foreach (DeployInfo info in deployInfoList)
			{
				if (!info.IsEmpty())
				{
					PopFromStage(info.battleCharaId);
				}
			}
		}
		
		public int GetStagedCharaNum()
		{
			int count = 0;
			foreach (DeployInfo info in deployInfoList)
			{
				if (!info.IsEmpty())
				{
					count++;
				}
			}
			return count;
		}
		
		/// <summary>
		/// Negative IDs return null at once. This covers dummy keys and the -1 that marks empty
		/// slots, so an empty slot is never matched.
		/// </summary>
		private DeployInfo GetDeployInfo(int battleCharaId)
		{
			if (battleCharaId < 0)
			{
				return null;
			}

			return deployInfoList.Find(x => x.battleCharaId == battleCharaId);
		}
		/// <summary>
		/// Scans the slots in list order, which is position 0, 1, 2, and returns null when all are
		/// taken.
		/// </summary>
		private DeployInfo GetFirstEmptyIndex()
		{
			foreach (DeployInfo info in deployInfoList)
			{
				if (info.IsEmpty())
				{
					return info;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Prefers the first empty own slot that faces an enemy front-row deployment, taking enemy
		/// positions in ascending order. Example: enemies in front at positions 2 and 0 are checked
		/// as 0 then 2, so if own slot 0 is taken and slot 2 is free, slot 2 is chosen. If no such
		/// slot exists, it falls back to the first empty slot, or null when the stage is full.
		/// </summary>
		private DeployInfo GetCurrentPushIndex()
		{
			// 敵のDeployInfoを取得
			DeployInfo pushInfo = null;
			IOneTurnCharaOrder enemyDeployInfo = BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.GetPlayerIF(Side.B).DeploymentInfoIF;
			List<IDeploymentInfo> enemyDeployInfoList = enemyDeployInfo.DeploymentInfoListInFrontIF;

			enemyDeployInfoList.Sort( (a, b) => { return a.PositionIndex - b.PositionIndex; });
			foreach ( IDeploymentInfo deployInfo in enemyDeployInfoList )
			{
				DeployInfo info = deployInfoList.Find(x => x.pos == deployInfo.PositionIndex);
				if (info == null)
				{
					continue;
				}
				// 前衛の攻撃位置が埋まってないかどうか
				if (info.IsEmpty())
				{
					pushInfo = info;
					break;
				}
			}

			// if non-empty output position, return first empty output position. 
			if (pushInfo == null)
			{
				//-- 前衛に空きがない場合は、空いてるindexの先頭を返す。
				pushInfo = GetFirstEmptyIndex();
			}
			return pushInfo;
		}
		
		/// <summary>
		/// Exposes the next push position, with -1 when the stage is full.
		/// </summary>
		public int GetCurrentPushPositionIndex()
		{
			var info = GetCurrentPushIndex();
			if (info == null) return -1;
			return info.pos;
		}
		
		//------ base function -----------------------------------------
		
		protected override void OnSquadTargetted(BattleSquad victim, BattleSquad instigator)
		{
			BattleCharaGridContent victimX = GetCharaStatusBaseFromSquad(victim) as BattleCharaGridContent;
			if (victimX == null)
			{
				// 敵なので無視
				return;
			}
			
			foreach( BattleCharaGridContent charaButton in charaButtons.Values )
			{
				if (!charaButton.gameObject.activeSelf) continue;
				
				if (victimX == charaButton)
				{
					charaButton.OnSquadTargeted(instigator);

					if (charaButton.DispNowHp > 0) charaButton.UnsetUnforcus();
				}
				else
				{
					if (charaButton.DispNowHp > 0) charaButton.SetUnforcusOnce();
				}
			}
		}
		
		/// <summary>
		/// Only the victim's button is notified. Dimming set on the other buttons is not undone
		/// here.
		/// </summary>
		protected override void OnSquadUnTargetted(BattleSquad victim, BattleSquad instigator)
		{
			BattleCharaGridContent victimX = GetCharaStatusBaseFromSquad(victim) as BattleCharaGridContent;
			if (victimX == null)
			{
				// 敵なので無視
				return;
			}
			
			foreach( BattleCharaGridContent charaButton in charaButtons.Values )
			{
				if (!charaButton.gameObject.activeSelf) continue;

				if (victimX == charaButton)
				{
					charaButton.OnSquadUnTargetted(instigator);
				}
			}
		}
		
		/// <summary>
		/// The values are distinct bits, but the input check switches on them one at a time, so
		/// combined values fall through to the default of allowing input.
		/// </summary>
		public enum InputMode
		{
			Normal = 0,
			OnlySkillInput = 1 << 0,
			OnlyNormalInput = 1 << 1,
		}
		
		/// <summary>
		/// One stage slot. pos is fixed at construction, and battleCharaId is -1 while the slot is
		/// empty.
		/// </summary>
		private class DeployInfo
		{
			public int battleCharaId;
			public bool isSkill;

			public DeployInfo(int pos)
			{
				this.pos = pos;
				// -1 marks the slot empty. IsEmpty treats any negative ID the same way.
				this.battleCharaId = -1;
			}

			public int pos { get; protected set; }

			public void Select(int battleCharaId, bool isSkill)
			{
				this.battleCharaId = battleCharaId;
				this.isSkill = isSkill;
			}
			public void UnSelect()
			{
				battleCharaId = -1;
			}
			public bool IsEmpty()
			{
				return battleCharaId < 0;
			}
		}
	}
}
