/*
 * Controls the first-clear reward panels on the NPC battle result. Awake hides both panels.
 * Initialize fills panel 1 with the area clear rewards and, when the battle is not a loop, fills
 * panel 2 with the range clear rewards and the rounds-left counter; it also sets isDouble from
 * IsRangeClear. StartAnimation chooses which panels to show from isDouble and isLoop, and
 * CloseAnimation plays "Fadeout" and waits for it to finish.
 */
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.NPCWarField.BattleResult
{
		public class FirstRewardPanelController : GameBehaviour
		{
				[SerializeField]
				private GameObject panel1Object;
	
				[SerializeField]
				private GameObject panel2Object;
	
				[SerializeField]
				private ClearCountController clearCountController;
	
				private bool isLoop		= false;
				[SerializeField]
				private bool isDouble	= true;
		
				private void Awake()
				{
						this.panel1Object.SetActive(false);
						this.panel2Object.SetActive(false);
				}
				public void Initialize(NPCBattleResultWinModel winModel)
				{		
						this.panel1Object.GetComponent<NPCBattleResultPanelController>().Initialize(winModel.AreaClearRewardsModel);
			
						// The assignment stores IsLoop in isLoop and then tests it.
						if (false == (this.isLoop = winModel.IsLoop))
						{
								this.panel2Object.GetComponent<NPCBattleResultPanelController>().Initialize(winModel.RangeClearRewardsModel);
				
								RoundRangeType	range		= winModel.RoundInfo.Range;
								// Rounds left is MaxRound minus Round, so with a maximum of 10 at
								// round 7 the counter shows 3.
								int				nCount		= (int)(winModel.RoundInfo.MaxRound - winModel.RoundInfo.Round);
				
								this.clearCountController.Initialize(range, nCount);
						}
			
						// When this is true, StartAnimation shows only panel 1, even if panel 2
						// was filled above.
						this.isDouble = winModel.IsRangeClear; //初回終点クリア報酬有り
				}
		
				public IEnumerator StartAnimation()
				{
						if (false == this.isDouble)
						{
								this.panel1Object.SetActive(true);
								NPCBattleResultPanelController panelController = this.panel1Object.GetComponent<NPCBattleResultPanelController>();
								// Panel 1 is started without waiting, so with panel 2 both play
								// together and the method resumes when panel 2 ends. In a loop it
								// returns without waiting for panel 1.
								StartCoroutine(panelController.StartAnimation());
					
								if (false == this.isLoop)
								{
										this.panel2Object.SetActive(true);
										panelController = this.panel2Object.GetComponent<NPCBattleResultPanelController>();
										yield return StartCoroutine(panelController.StartAnimation());
								}
						}
						else
						{
								this.panel1Object.SetActive(true);
								NPCBattleResultPanelController panelController = this.panel1Object.GetComponent<NPCBattleResultPanelController>();
								yield return StartCoroutine(panelController.StartAnimation());
						}
			
						yield return 0;
				}
		
				public IEnumerator CloseAnimation()
				{
						var animation = GetComponent<Animation>();
						animation.Play("Fadeout");
			
						// Needs an Animation component on this object with a "Fadeout" clip. The
						// loop polls once per frame until the clip stops.
						while (animation.isPlaying)
						{
								yield return 0;
						}
			
						yield return 0;	
				}
		}
}
