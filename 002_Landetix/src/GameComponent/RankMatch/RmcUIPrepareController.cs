/*
 * Runs the rank match preparation screen, which shows the opponent's info and character icons
 * beside the user's selected unit, the battle power recovery buttons and a boost message.
 * Initialize must run first: it stores the resource cache, caches the grid GameObjects and the
 * unit change Animation, and deactivates the object. Setup then rebuilds every icon controller
 * from the models, builds only the selected unit's icons, and leaves the object inactive with
 * IsSetupDone set. Show and Hide run coroutines that count pending child animations and wait for
 * all their callbacks while touches are guarded. SwitchUserUnit builds the other unit lazily and
 * plays the change animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.Common;
using Landetix.Library;
using Landetix.Library.Resource;
using Landetix.Model.RankMatch;
using TeldaRel.Scene;

namespace Landetix.GameComponent.RankMatch
{
	public class RmcUIPrepareController : RmcResourceUIBase, IBackKeyAcceptable	
	{
		private const byte FirstUnitID = 1;
		private const byte SecondUnitID = 2;
		
		/// <summary>
		/// Static, so it is shared by every instance: Initialize clears it and a Setup that
		/// finishes without throwing sets it.
		/// </summary>
		public static bool IsSetupDone
		{
			get;
			set;
		}
		
		#region SerializeField
		[SerializeField]
		private RmcRecoverBattlePowerButtonsController recoverBattlePowerButtonsCtrl;
		[SerializeField]
		private RmcPrepareOpponentInfoController opponentInfoCtrl;
		[SerializeField]
		private GameObject opponentCharacterIconCtrlPrefab;
		[SerializeField]
		private UIGrid opponentCharacterIconGrid;
		[SerializeField]
		private GameObject userCharacterIconCtrlPrefab;
		[SerializeField]
		private UIGrid firstUnitCharacterIconGrid;
		[SerializeField]
		private UIGrid secondUnitCharacterIconGrid;
		[SerializeField]
		private Transform userUnitParentTransform;
		[SerializeField]
		private Animation enemyUnitBGAnim;
		[SerializeField]
		private Animation userUnitBGAnim;
		[SerializeField]
		private Animation boostMessageAnim;
		[SerializeField]
		private AnimatedAlpha boostMessageAlpha;
		#endregion
		
		/// <summary>
		/// Recreated on each Setup; the old icons' GameObjects are destroyed first.
		/// </summary>
		private List<RmcPrepareOpponentIconController> opponentIconCtrls;
		
		private List<RmcPrepareUserCharacterIconController> firstUnitCharacterCtrls;
		/// <summary>
		/// Stays empty until unit 2 is first selected, because icons are built only for the
		/// selected unit.
		/// </summary>
		private List<RmcPrepareUserCharacterIconController> secondUnitCharacterCtrls;
		private Animation unitChangeAnim;
		
		private IResourceCache resourceCache;
		
		private GameObject cachedGO;
		
		private Dictionary<byte, IRmcUnitModel> userUnits;
		/// <summary>
		/// Decides which list Show, the boost methods and ShowUnitImmediately act on; any value
		/// other than 1 is handled as the second unit.
		/// </summary>
		private byte selectedUnitID;
				
		#region CachedGameObject
		private GameObject oppnentCharacterIconGridGO;
		private GameObject firstUnitCharacterIconGridGO;      
		private GameObject secondUnitCharacterIconGridGO;
		#endregion
        
		private Action onTapBackKey;
		
		public RmcUIPrepareController ()
		{
		}
		
		/// <summary>
		/// Must precede Setup and Show, which use cachedGO, the cached grid objects and
		/// resourceCache set here; without it Setup fails with a NullReferenceException.
		/// </summary>
		public void Initialize(IResourceCache resourceCache, RmcBattlePowerModel battlePowerModel)
		{
            InitializeAnchors();
			
            opponentInfoCtrl.Initialize();
			
			this.resourceCache = resourceCache;
			recoverBattlePowerButtonsCtrl.Initialize(battlePowerModel);
			
			unitChangeAnim = userUnitParentTransform.GetComponent<Animation>();
			
			#region CachedGameObject Initialize
			oppnentCharacterIconGridGO = opponentCharacterIconGrid.gameObject;
			firstUnitCharacterIconGridGO = firstUnitCharacterIconGrid.gameObject;
			secondUnitCharacterIconGridGO = secondUnitCharacterIconGrid.gameObject;
			#endregion
			
			IsSetupDone = false;
			
			cachedGO = gameObject;
			cachedGO.SetActive(false);
		}
		
		/// <summary>
		/// The arguments are stored before they are validated, so a Setup that throws still leaves
		/// the new userUnits, selection and back key callback in place.
		/// </summary>
		public void Setup(uint currentSpotID, 
			RmcOpponentModel opponentModel,
			uint point,
			long enemyRetreatTime,
			long retreatInterval,
			Dictionary<byte, IRmcUnitModel> userUnits,
			byte selectedUnitID,
			bool isBoostOn,
			Action onTapBackKey)
		{			
			this.userUnits = userUnits;
			this.selectedUnitID = selectedUnitID;
			
			this.onTapBackKey = onTapBackKey;
			
			// Accepts spot IDs 1 to 5; the value is a uint, so the first test only rejects 0. For
			// example, 0 and 6 both throw.
			if ((currentSpotID <= 0) || (currentSpotID > 5))  
			{
				throw new ArgumentException(string.Format("Invalid currentSpotID:{0}!", currentSpotID));
			}
						
			if (!this.userUnits.ContainsKey(selectedUnitID)) 
			{
				throw new ArgumentException(string.Format("Tried to show the empty unit! UnitID:{0}.", selectedUnitID));
			}
			
			// The object is active only while icons are built, and it is deactivated again at the
			// end so that only Show makes it visible.
			cachedGO.SetActive(true);
			
			recoverBattlePowerButtonsCtrl.Setup();
			
			opponentInfoCtrl.Setup(currentSpotID, opponentModel.Name, 
			point, opponentModel.IsRival, enemyRetreatTime, retreatInterval);

			#region Setup Opponent Character Icon Controller
			// Destroy takes effect at the end of the frame, so the old icons still exist while the
			// new ones are added.
			if (opponentIconCtrls != null && opponentIconCtrls.Count > 0) {
				for (int i = 0; i < opponentIconCtrls.Count; i++) {
					GameObject.Destroy(opponentIconCtrls[i].gameObject);
				}				
			}
			
			opponentIconCtrls = new List<RmcPrepareOpponentIconController>();
			
			Dictionary<byte, IRmcCharacterModel> opponentCharacters =
				opponentModel.UnitModel.Characters;
            
			// Slots are checked in order 1 to 5, so icons join the grid in slot order and empty
			// slots are skipped; for example, slots {1, 3} give two icons.
			for (byte i = 1; i <= 5; i++) 
			{   
				if (opponentCharacters.ContainsKey(i))
				{
					GameObject go = NGUITools.AddChild(oppnentCharacterIconGridGO, opponentCharacterIconCtrlPrefab);	
					
					RmcPrepareOpponentIconController userCharacterIconCtrl = go.GetComponent<RmcPrepareOpponentIconController>();
					
					userCharacterIconCtrl.Initialize(resourceCache);
					
					var characterModel = opponentCharacters[i];
					userCharacterIconCtrl.Setup(characterModel, -1);
					
					opponentIconCtrls.Add(userCharacterIconCtrl);
				}				
			}
			#endregion 
			
			#region Setup User Character Icon Controller
			if (firstUnitCharacterCtrls != null && firstUnitCharacterCtrls.Count > 0)
			{
				for (int i = 0; i < firstUnitCharacterCtrls.Count; i++) 
				{
					GameObject.Destroy(firstUnitCharacterCtrls[i].gameObject);	
				}				
			}
			
			firstUnitCharacterCtrls = new List<RmcPrepareUserCharacterIconController>();
			
			if (secondUnitCharacterCtrls != null && secondUnitCharacterCtrls.Count > 0)
			{
				for (int i = 0; i < secondUnitCharacterCtrls.Count; i++) 
				{
					GameObject.Destroy(secondUnitCharacterCtrls[i].gameObject);	
				}				
			}
			
			secondUnitCharacterCtrls = new List<RmcPrepareUserCharacterIconController>();
			
			// Only the selected unit is built here; the other unit is built when
			// SetSelectedUserUnitID or SwitchUserUnitRoutine finds its list empty.
			SetupUserUnit(this.selectedUnitID);
			#endregion
			
			
			IsSetupDone = true;
			
			cachedGO.SetActive(false);
		}
		
		public void Show(Action onFinish = null)
		{
			// The object is activated before StartCoroutine, because Unity cannot start a
			// coroutine on an inactive GameObject.
			cachedGO.SetActive(true);
			
			boostMessageAlpha.alpha = 0.0f;
			
			StartCoroutine(ShowRoutine(onFinish));
        }
		
		private IEnumerator ShowRoutine(Action onfinish)
		{
			TouchGuardManager.Guard("RmcUIPrepareController.Show");
			
			// While it is pushed, the back key reaches Back; HideRoutine removes it again.
			HistoryManager.PushBackableElem(this);
			
			opponentCharacterIconGrid.Reposition();
			firstUnitCharacterIconGrid.Reposition();
			secondUnitCharacterIconGrid.Reposition();
			
			var ui = RmcUIController.Instance;
			ui.UnitSelectionTagsCtrl.StopSelectionTagsAnim();
			ui.UnitSelectionTagsCtrl.PlaySelectingAnim(selectedUnitID);
			
			// Each count is raised before its call and lowered in that call's callback, so the
			// total balances even when a callback fires at once. If any callback never fires, the
			// loop below never ends and the touch guard stays on.
			int waitCount = 0;
			
			waitCount++;
			opponentInfoCtrl.Show(() => {
				waitCount--;
			});
			
			waitCount++;
			StartCoroutine(enemyUnitBGAnim.PlayWithCallback("EnemyUnitBGIn", () => {
				waitCount--;
			}));
			
			waitCount++;
			StartCoroutine(userUnitBGAnim.PlayWithCallback("MyUnitBGIn", () => {
				waitCount--;
			}));
			
			foreach (var opponentIconCtrl in opponentIconCtrls)
			{
				waitCount++;
				opponentIconCtrl.Show(() => {
					waitCount--;
				});
			}
			
			// Only the selected unit's icons are animated in; the other unit's icons are left
			// untouched.
			if (selectedUnitID == FirstUnitID)
			{
				foreach (var userCharacterIconCtrl in firstUnitCharacterCtrls)
				{
					waitCount++;
					userCharacterIconCtrl.Show(() => {
						waitCount--;
					});
				}
			}
			else 
			{
				foreach (var userCharacterIconCtrl in secondUnitCharacterCtrls)
				{
					waitCount++;
					userCharacterIconCtrl.Show(() => {
						waitCount--;
					});
				}
			}
			
			// Places the unit parent without animation: x 0 for unit 1 and x -695 for any other
			// unit.
			float unitParentXPos = selectedUnitID == FirstUnitID ? 0.0f : -695.0f;
			userUnitParentTransform.localPosition = new Vector3(unitParentXPos, 0.0f, 0.0f);
			
			waitCount++;
			recoverBattlePowerButtonsCtrl.Show(() => {
				waitCount--;
			});
			
			// The boost message is not counted, so the routine does not wait for it to finish.
			if (RmcSessionAPI.IsBoost) 
			{
				boostMessageAnim.Stop();
				boostMessageAnim.Play("MainViewMessageInAndOut");
			}
			
			while (waitCount > 0) 
			{
				yield return null;
			}
			
			// The caller's callback runs before the touch guard is released.
			if (onfinish != null) 
			{
				onfinish();
			}
			
			TouchGuardManager.Unguard("RmcUIPrepareController.Show");
		}
		
		public void Hide(Action onFinish = null)
		{			
			StartCoroutine(HideRoutine(onFinish));
		}
		
		/// <summary>
		/// Hides the icons of both units, not only the selected one. HideAll is not awaited. The
		/// object is deactivated and removed from the history only after onFinish has run.
		/// </summary>
		private IEnumerator HideRoutine(Action onFinish)
		{
			TouchGuardManager.Guard("RmcUIPrepareController.Hide");
			
			int waitCount = 0;
			
			waitCount++;
			opponentInfoCtrl.Hide(() => {
				waitCount--;
			});
			
			waitCount++;
			StartCoroutine(enemyUnitBGAnim.PlayWithCallback("EnemyUnitBGOut", () => {
				waitCount--;
			}));
			
			waitCount++;
			StartCoroutine(userUnitBGAnim.PlayWithCallback("MyUnitBGOut", () => {
				waitCount--;
			}));
			
			foreach (var opponentIconCtrl in opponentIconCtrls)
			{
				waitCount++;
				opponentIconCtrl.Hide(() => {
					waitCount--;
				});
			}
			
			foreach (var userCharacterIconCtrl in firstUnitCharacterCtrls)
			{
				waitCount++;
				userCharacterIconCtrl.Hide(() => {
					waitCount--;
				});
			}
			
			foreach (var userCharacterIconCtrl in secondUnitCharacterCtrls)
			{
				waitCount++;
				userCharacterIconCtrl.Hide(() => {
					waitCount--;
				});
			}
			
			recoverBattlePowerButtonsCtrl.HideAll();
			
			if (RmcSessionAPI.IsBoost) 
			{
				boostMessageAnim.Stop();
				boostMessageAnim.Play("MainViewMessageOut");
			}
			
			while (waitCount > 0) 
			{
				yield return null;
			}
			
			if (onFinish != null) 
			{
				onFinish();
			}
			
			cachedGO.SetActive(false);
			
			HistoryManager.RemoveBackableElem(this);
			
			TouchGuardManager.Unguard("RmcUIPrepareController.Hide");
		}
		
		/// <summary>
		/// Changes the selection and builds missing icons without any animation, unlike
		/// SwitchUserUnit. A unit ID missing from userUnits makes SetupUserUnit throw
		/// KeyNotFoundException, and IDs other than 1 and 2 change only the selection.
		/// </summary>
		public void SetSelectedUserUnitID(byte selectedUnitID)
		{
			this.selectedUnitID = selectedUnitID;
			
			if (selectedUnitID == FirstUnitID && firstUnitCharacterCtrls.Count == 0)
			{
				SetupUserUnit(FirstUnitID);
			}
			else if (selectedUnitID == SecondUnitID && secondUnitCharacterCtrls.Count == 0)
			{
				SetupUserUnit(SecondUnitID);
			}
		}
		
		/// <summary>
		/// Appends icons to the list and grid that match unitID; any ID other than 1 goes to the
		/// second unit. It adds without clearing first, so callers call it only while the target
		/// list is empty.
		/// </summary>
		private void SetupUserUnit(byte unitID)
		{
			Dictionary<byte, IRmcCharacterModel> userCharacters =
				userUnits[unitID].Characters;
				
			for (byte i = 1; i <= 5; i++) 
			{   
				if (userCharacters.ContainsKey(i))
				{
					GameObject go = NGUITools.AddChild(unitID == FirstUnitID ? firstUnitCharacterIconGridGO : secondUnitCharacterIconGridGO, userCharacterIconCtrlPrefab);	
					
					RmcPrepareUserCharacterIconController userCharacterIconCtrl = go.GetComponent<RmcPrepareUserCharacterIconController>();
					
					userCharacterIconCtrl.Initialize(resourceCache);
					
					var characterModel = userCharacters[i];
					userCharacterIconCtrl.Setup(characterModel); 
					
					if (unitID == FirstUnitID)
					{
						firstUnitCharacterCtrls.Add(userCharacterIconCtrl);
					}
					else 
					{
						secondUnitCharacterCtrls.Add(userCharacterIconCtrl);
					}
				}				
			}
			
			if (unitID == FirstUnitID) 
			{
				firstUnitCharacterIconGrid.Reposition();
			}
			else 
			{
				secondUnitCharacterIconGrid.Reposition();
			}
		}
		
		/// <summary>
		/// Shows the selected unit's icons without animation and sets each boost effect from
		/// RmcSessionAPI.IsBoost.
		/// </summary>
		private void ShowUnitImmediately(byte unitID) 
		{
			if (selectedUnitID == FirstUnitID)
			{
				foreach (var userCharacterIconCtrl in firstUnitCharacterCtrls)
				{
					userCharacterIconCtrl.ShowImmediately();
					if (RmcSessionAPI.IsBoost)
					{
						userCharacterIconCtrl.ShowBoostEffect(false);
					}
					else 
					{
						userCharacterIconCtrl.HideBoostEffect();
					}
				}
			}
			else 
			{
				foreach (var userCharacterIconCtrl in secondUnitCharacterCtrls)
				{
					userCharacterIconCtrl.ShowImmediately();	
					
					if (RmcSessionAPI.IsBoost)
					{
						userCharacterIconCtrl.ShowBoostEffect(false);
					}
					else 
					{
						userCharacterIconCtrl.HideBoostEffect();
					}
				}
			}
		}
		
		public void SwitchUserUnit(byte unitID, Action onFinish = null)
		{
			StartCoroutine(SwitchUserUnitRoutine(unitID, onFinish));
		}
		
		/// <summary>
		/// Both early exits still call onFinish, so a caller that waits for it always resumes.
		/// </summary>
		private IEnumerator SwitchUserUnitRoutine(byte unitID, Action onFinish) 
		{
			if (!userUnits.ContainsKey(unitID))
			{				
				Debug.LogWarning(string.Format("Tried to choose the empty unit {0}.", unitID));
				
				if (onFinish != null) {
					onFinish();	
				}
				
				yield break;
			}
			
			if (selectedUnitID == unitID)
			{
				Debug.LogWarning(string.Format("UserUnit [UnitID:{0}] is already selected.", unitID));
				if (onFinish != null) {
					onFinish();	
				}
				yield break;
			}
			
			selectedUnitID = unitID;
			
			if (selectedUnitID == FirstUnitID)
			{
				if (firstUnitCharacterCtrls.Count == 0)
				{
					SetupUserUnit(selectedUnitID);
					// After a unit is built, showing its icons waits one frame.
					yield return null;
				}
				
				ShowUnitImmediately(selectedUnitID);		
			}
			else if (selectedUnitID == SecondUnitID)
			{
				if (secondUnitCharacterCtrls.Count == 0)
				{
					SetupUserUnit(selectedUnitID);
					yield return null;
				}
				
				ShowUnitImmediately(selectedUnitID);
			}
			
			RmcUIController.Instance.UnitSelectionTagsCtrl.PlaySelectingAnim(selectedUnitID);
			
			// The animation is named after the unit being left: switching to unit 1 plays
			// "Unit2Change" and switching to unit 2 plays "Unit1Change". onFinish runs when it
			// ends.
			string animationName = selectedUnitID == FirstUnitID ? "Unit2Change" : "Unit1Change";
			yield return StartCoroutine(unitChangeAnim.PlayWithCallback(animationName, onFinish));
		}
		
		public void DisableBattlePowerTickAndHide()
		{
			recoverBattlePowerButtonsCtrl.HideButtonsAndDisableTick();
		}
		
		public void ShowBoostOnEffect() 
		{
			if (selectedUnitID == FirstUnitID)
			{
				foreach (var userCharacterIconCtrl in firstUnitCharacterCtrls)
				{
					userCharacterIconCtrl.ShowBoostEffect(true);
				}
			}
			else 
			{
				foreach (var userCharacterIconCtrl in secondUnitCharacterCtrls)
				{
					userCharacterIconCtrl.ShowBoostEffect(true);	
				}
			}
			
			// Stop before Play restarts the message even while it is still playing.
			boostMessageAnim.Stop();
            boostMessageAnim.Play("MainViewMessageInAndOut");
		}
		
		public void HideBoostOnEffect() 
		{
			if (selectedUnitID == FirstUnitID)
			{
				foreach (var userCharacterIconCtrl in firstUnitCharacterCtrls)
				{
					userCharacterIconCtrl.HideBoostEffect();
				}
			}
			else 
			{
				foreach (var userCharacterIconCtrl in secondUnitCharacterCtrls)
				{
					userCharacterIconCtrl.HideBoostEffect();
				}
			}
			
			boostMessageAnim.Stop();
            boostMessageAnim.Play("MainViewMessageOut");
		}
		
		/// <summary>
		/// Confirms the boost only on the selected unit's icons.
		/// </summary>
		public void ConfirmBoost()
		{
			if (selectedUnitID == FirstUnitID)
			{
				foreach (var userCharacterIconCtrl in firstUnitCharacterCtrls)
				{
					userCharacterIconCtrl.ConfirmBoost();
				}
			}
			else 
			{
				foreach (var userCharacterIconCtrl in secondUnitCharacterCtrls)
				{
					userCharacterIconCtrl.ConfirmBoost();
				}
			}
		}
		
		public void InstantiateIfNecessary() 
		{	
		}
        
		#region IBackKeyAcceptable implementation
		/// <summary>
		/// Called through HistoryManager while the screen is pushed; with no callback set it does
		/// nothing.
		/// </summary>
		public void Back ()
		{
			if (onTapBackKey != null) 
			{
				onTapBackKey();
			}
		}		
		#endregion
	}
}
