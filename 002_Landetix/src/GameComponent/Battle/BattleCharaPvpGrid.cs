/*
 * Lays out the BattleCharaPvp cells for one side and plays their entrance. OnInitialize configures
 * the UIGrid and keeps the object hidden until Open. Open activates the grid and runs a coroutine
 * that slides each cell in, in random order, and IsOpening stays true until every slide has
 * finished. The grid listens for each cell's death-finished event, then frees that cell's deploy
 * slot and deactivates it. Target-mark updates are computed here from the battle's target position
 * and passed down to each cell.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Model.Battle;
using UnityEngine;
 

namespace Landetix.GameComponent.Battle
{
	public class BattleCharaPvpGrid : BattleCharaGrid
	{
		private bool isOpening;
		protected override void OnInitialize()
		{
			// With maxPerLine 0, NGUI's UIGrid puts all cells on one line. Setting hideInactive to
			// false keeps a deactivated (dead) cell's slot in the layout.
			this.UIGrid.animateSmoothly = true;
			this.UIGrid.maxPerLine = 0;
			this.UIGrid.enabled = true;
			this.UIGrid.hideInactive = false;
			
			isOpening = false;

			this.gameObject.SetActive(false);
		}

		protected override void OnSetupCharaButton(BattleCharaGridContent content, IBattleChara chara)
		{
			base.OnSetupCharaButton(content, chara);

			if(content is BattleCharaPvp){
				var charaPvp = content as BattleCharaPvp;
				charaPvp.DeadFinishCallback += OnDeadFinished;
			}else{
				Debug.LogError("content is not BattleCharaPvp");
			}
		}

		/// <summary>
		/// The deploy info is cleared only if the character still has a position (&gt;= 0). After
		/// that, the cell is unselected and deactivated.
		/// </summary>
		void OnDeadFinished(BattleCharaStatusBase statusBase)
		{
			var charaPvp = statusBase as BattleCharaPvp;
			if(charaPvp == null){
				Debug.LogError("charaPvp is null");
				return;
			}
			int id = charaPvp.GetBattleChara().GetId();
			if(GetDeployPos(id) >= 0){
				ClearDeployInfo(id);
			}
			charaPvp.SetUnselectedDirect();
			charaPvp.gameObject.SetActive(false);
		}

		// ================ OpenAnime =============================
		public void Open()
		{
			isOpening = true;
			this.gameObject.SetActive(true);
			StartCoroutine(OpenAnime());
		}

		private IEnumerator OpenAnime()
		{
			var contents = GetCharaButtonList();
			// Every cell starts fully transparent, so none is visible before its own slide-in
			// begins.
			foreach(var content in contents){
				var widget = content._SlideRoot.GetComponent<UIWidget>();
				if(widget != null){
					widget.alpha = 0.0f;
				}
			}

			float slideScale = GetSide() == Side.A ? -1f : 1f;

			if(contents.Count > 0){
				int toFinishCount = contents.Count;
				int finishedCount = 0;
				// Each pass picks a random remaining cell, starts a 0.3 s slide of 50 units,
				// removes the cell from the list and waits 0.05–0.07 s. Example: 4 cells are all
				// started within about 0.28 s, and the loop below then waits until finishedCount
				// reaches 4.
				while(contents.Count > 0)
				{
					int slideIndex = UnityEngine.Random.Range(0, contents.Count);
					var content = contents[slideIndex];
					
					SlideIn(content._SlideRoot, 0.3f, 50f * slideScale, ()=>{
						finishedCount++;	
					});

					contents.Remove(content);

					float span = UnityEngine.Random.Range(0.05f, 0.07f);
					yield return new WaitForSeconds(span);
				}
			
				// An empty list skips both loops, so isOpening drops to false straight away.
				while(finishedCount < toFinishCount)
				{
					yield return null;
				}
			}

			isOpening = false;
		}

		public bool IsOpening{
			get{
				return isOpening;
			}
		}

		// ターゲットマーク
		public override void UpdateTargetMark(int currentFrindPos)
		{
			// ターゲットが居ない
			int currentSkillTargetFacePos = BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.GetTargetFacePos(currentFrindPos, Side.B);
		    // A negative friend position means there is no target. It forces the target to -1, and
		    // no cell matches that.
		    if(currentFrindPos < 0){
				currentSkillTargetFacePos = -1;
			}
			var buttonList = GetCharaButtonList();
			foreach(var charaButton in buttonList){
				IBattleChara chara = charaButton.GetBattleChara();
				if(chara == null){
					continue;
				}

				if(charaButton is BattleCharaPvp){
					// A cell's mark is shown only when its deploy position equals the target face
					// position and that position is 0 or more.
					int pos = GetDeployPos(chara.GetId());
					(charaButton as BattleCharaPvp).UpdateTargetMark(pos == currentSkillTargetFacePos && currentSkillTargetFacePos >= 0);
				}else{
					Debug.LogError("content is not BattleCharaPvp");
				}
			}
		}
	
		public override void SetEnableTargetMark(bool isEnable)
		{
			var allCharaList = GetCharaButtonList();
			foreach(var charaButton in allCharaList){
				if(charaButton is BattleCharaPvp){
					(charaButton as BattleCharaPvp).SetEnableTargetMark(isEnable);
				}else{
					Debug.LogError("content is not BattleCharaPvp");
				}
			}
		}

		/// <summary>
		/// Any selection re-forms the formation; the id, position and skill flag are not used.
		/// </summary>
		protected override void OnSelectChara(int battleCharaId, int posIndex, bool isSkill)
		{
			SetFightFormation();
		}
	
	}
}
