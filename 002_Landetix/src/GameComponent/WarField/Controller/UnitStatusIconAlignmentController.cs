/*
 * Lays out the status icons of the units sharing one area in a row, and runs the show, hide and
 * slide animations of one icon. Align gathers controllers in area order, keeps the first icon at
 * full width and usually shrinks the rest, hides icons whose place moved later, reassigns depths,
 * slides all icons at once, then brings back skill effects, labels and hidden icons before calling
 * back. Each stage starts several animations, counts them down in their callbacks and waits frame
 * by frame until every counter is zero. Initialize must run before any other method.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller
{
	public class UnitStatusIconAlignmentController : GameBehaviour
	{
		/// <summary>
		/// Written by the Slide tween on each update it applies, just before the unit controller is
		/// asked to reposition its icon; Initialize and ClearSlideOffset reset it to zero.
		/// </summary>
		public float CurrentSlideOffset { get; private set; }
		
		private GameObject statusIconGameObject;
		private UIWidget statusContentUIWidget;
		private Animation statusContentAnim;
		private Landetix.GameComponent.WarField.Model.IUnit unit;
		private UnitController unitController;
		private UnitStatusIconDepthController unitStatusIconDepthController;
		private WarFieldController warFieldController;
		
		/// <summary>
		/// Share of its frame width that a collapsed icon takes in the row: at 0.12, a 100-wide
		/// frame takes 12.
		/// </summary>
		private float defaultStatusIconSlideRate = 0.12f;
		/// <summary>
		/// Set once Slide has started its tween and cleared by the tween's completion callback;
		/// Slide polls it to know when to call back.
		/// </summary>
		private bool isSlidingStatusIcon;
		
		public void Initialize(UnitController unitController, WarFieldController warFieldController)
		{
			this.unit = unitController.Unit;
			this.unitController = unitController;
			this.warFieldController = warFieldController;
			
			this.statusIconGameObject = unitController.StatusIcon;
			this.unitStatusIconDepthController = GetComponent<UnitStatusIconDepthController>();
			
			// Requires a child named Content with a UIWidget and an Animation holding the
			// UnitIconAlignmentShow and UnitIconAlignmentHide clips.
			Transform contentTransform = this.transform.FindChild("Content");
			this.statusContentUIWidget = contentTransform.GetComponent<UIWidget>();
			this.statusContentAnim = contentTransform.GetComponent<Animation>();
			
			this.isSlidingStatusIcon = false;
			this.CurrentSlideOffset = 0.0f;
			
			// Both alignment clips play at twice their authored speed.
			this.statusContentAnim["UnitIconAlignmentShow"].speed = 2.0f;
			this.statusContentAnim["UnitIconAlignmentHide"].speed = 2.0f;
		}
		
		public void ClearSlideOffset()
		{
			this.CurrentSlideOffset = 0.0f;
		}
		
		public IEnumerator Align(System.Action callback)
		{
			// Resolves to the private overload with no forced rate, so the row is rebuilt from
			// this unit's current area.
			return this.Align(callback, null);
		}
		
		public IEnumerator Align(List<UnitController> unitControllers, System.Action callback)
		{
			return this.Align(unitControllers, callback, null, false);
		}
		
		/// <summary>
		/// Builds the row from the alive aligned units of this unit's area, in the area's order,
		/// keeping only units whose controller exists and is active in the hierarchy; alignLastOne
		/// is false, so a row of one is not slid.
		/// </summary>
		private IEnumerator Align(System.Action callback, float? slideRate)
		{
			Landetix.GameComponent.WarField.Model.IArea area = this.unit.CurrentArea;
			List<Landetix.GameComponent.WarField.Model.IUnit> aliveUnits = area.GetAlignedUnitsAlive();
			List<UnitController> unitControllers = new List<UnitController>();
			aliveUnits.ForEach((Landetix.GameComponent.WarField.Model.IUnit unit) =>
			{
			    UnitController unitController = warFieldController.GetUnitControllerByUnit(unit);
			    if (unitController != null && unitController.gameObject.activeInHierarchy == true)
			    {
			    	unitControllers.Add(unitController);
			    }
			});
			
			return this.Align(unitControllers, callback, slideRate, false);
		}
		
		/// <summary>
		/// A forced rate shrinks every icon after the first by that rate whatever its side;
		/// alignLastOne makes a row of one still slide. An empty list only invokes the callback.
		/// </summary>
		public IEnumerator Align(List<UnitController> unitControllers, System.Action callback, float? forcedSlideRate, bool alignLastOne)
		{
			float slideRate = defaultStatusIconSlideRate;
			if (forcedSlideRate.HasValue == true)
			{
				slideRate = (float)forcedSlideRate;
			}
			
			if (unitControllers.Count == 0)
			{
				if (callback != null) callback();
				yield break;
			}
			
			UnitController foremostUnitController = unitControllers[0];
			float totalWidth = 0.0f;
			List<Landetix.GameComponent.WarField.Model.IUnit> units = new List<Landetix.GameComponent.WarField.Model.IUnit>();
			List<int> unitControllerIndexesToHide = new List<int>();
			List<float> slideWidths = new List<float>();
			List<float> defaultOffsets = new List<float>();
			
			for (int unitIndex = 0; unitIndex < unitControllers.Count; ++unitIndex)
			{
				UnitController uc = unitControllers[unitIndex];
				// A unit whose place in this row is greater than its StatusIconIndex has moved
				// back; it is hidden before the slide and shown again after it. The foremost unit
				// is never hidden.
				if (uc != foremostUnitController && unitIndex > uc.StatusIconIndex)
				{
					unitControllerIndexesToHide.Add(unitIndex);
				}
			
				Landetix.GameComponent.WarField.Model.IUnit unit = uc.Unit;
				units.Add(unit);
	
				float defaultOffset = uc.StatusIconFrameWidth;
				defaultOffsets.Add(defaultOffset);
				
				float offset = defaultOffset;
				
				if (forcedSlideRate.HasValue == false)
				{
					if (unitIndex > 0 )
					{
						// Without a forced rate, a later icon keeps full width only if it is a
						// user unit that can still move, or a user unit while some player has a
						// skill effect active; any other icon shrinks to slideRate of its width.
						if ((unit.Side != Model.Side.User) || (unit.CanMove() == false && warFieldController.WarField.Players.Find((Landetix.GameComponent.WarField.Model.IPlayer player) => { return player.CurrentSkillEffect != null; }) == null))
						{
							offset = offset * slideRate;
						}
					}
				}
				else
				{
					offset = offset * slideRate;
				}
				
				slideWidths.Add(offset);
				totalWidth += offset;
			}
	
			// Centres the row: with widths 100, 12 and 12 the total is 124, so the first icon goes
			// to 62 - 50 = 12, and each later icon subtracts its own width, giving 0 and then -12.
			float xOffset = 0.5f * totalWidth - 0.5f * slideWidths[0];
	
			if (unitControllerIndexesToHide.Count > 0)
			{
			    int hidingStatusCount = 0;
			    int hidingSkillEffectCount = 0;
			    foreach (int indexToHide in unitControllerIndexesToHide)
			    {
			        UnitController uc = unitControllers[indexToHide];
			
			        ++hidingStatusCount;
			        ++hidingSkillEffectCount;
			        
			        foremostUnitController.StartCoroutine(uc.PlayStatusIconAlignmentHide(() => { --hidingStatusCount; }));
			        uc.GetComponent<UnitAppearanceController>().HideSkillEffect(() => { --hidingSkillEffectCount; });
			    }
			
			    // The counters are captured by the callbacks, so this loop ends only after every
			    // hide animation and every skill-effect hide has reported back.
			    while (hidingStatusCount > 0 || hidingSkillEffectCount > 0)
			    {
			        yield return null;
			    }
			}
			
			// Depths are reassigned in row order before any icon moves.
			this.unitStatusIconDepthController.UpdateDepthOfUnits(units);
			
			int slideCount = 0;
			int skillEffectShowingCount = 0;
			int textShowingCount = 0;
			
			// With one unit and no alignLastOne nothing slides and slideCount stays zero;
			// otherwise it starts at the row length, because the foremost icon and each later icon
			// each decrement it once.
			if (alignLastOne || unitControllers.Count > 1)
			{		
				slideCount = unitControllers.Count;
				foremostUnitController.StartCoroutine(foremostUnitController.SlideStatusIcon(xOffset, () => { --slideCount; } ) );
				
				for (int unitIndex = 1; unitIndex < unitControllers.Count; ++unitIndex)
				{
					UnitController uc = unitControllers[unitIndex];
					
					// Labels of later icons are cleared before sliding; only full-width icons get
					// a label shown again below.
					uc.ClearTextLabel();
					
					float offsetDelta = slideWidths[unitIndex];
					xOffset -= offsetDelta;					
					foremostUnitController.StartCoroutine(uc.SlideStatusIcon(xOffset, () => { --slideCount; } ) );
					
					// Only icons that kept their full width get their own skill effect and label.
					if ( offsetDelta >= defaultOffsets[unitIndex] )
					{
						++skillEffectShowingCount;
					    uc.GetComponent<UnitAppearanceController>().ShowSkillEffect(() => { --skillEffectShowingCount; });
					    
					    ++textShowingCount;
					    foremostUnitController.StartCoroutine(uc.ShowTextLabel(() => { --textShowingCount; }));
					}
				}
			}
			
			// ForemostUnitにスキルエフェクト表示(最終的に小さくても表示させたい)
			++skillEffectShowingCount;
			foremostUnitController.GetComponent<UnitAppearanceController>().ShowSkillEffect(() => { --skillEffectShowingCount; });
			
			++textShowingCount;
			foremostUnitController.StartCoroutine(foremostUnitController.ShowTextLabel(() => { --textShowingCount; }));
			
			// Waits for every slide plus the skill effects and labels started above, the foremost
			// one's included.
			while (slideCount > 0 || skillEffectShowingCount > 0 || textShowingCount > 0)
			{
				yield return null;
			}
	
			if (unitControllerIndexesToHide.Count > 0)
			{
			    int showingCount = 0;
			    int showingSkillEffectCount = 0;
			    foreach (int indexToHide in unitControllerIndexesToHide)
			    {
			        UnitController uc = unitControllers[indexToHide];
			    
			        ++showingCount;    
			        foremostUnitController.StartCoroutine(uc.PlayStatusIconAlignmentShow(() => { --showingCount; }));
			        
			        // Same full-width test as in the slide loop, now for the icons that were
			        // hidden during it.
			        if (slideWidths[indexToHide] >= uc.StatusIconFrameWidth)
			        {
			        	++showingSkillEffectCount;
			        	uc.GetComponent<UnitAppearanceController>().ShowSkillEffect(() => { --showingSkillEffectCount; });
			        }
			    }
			    
			    while (showingCount > 0 || showingSkillEffectCount > 0)
			    {
			    	yield return null;
			    }
			}
	
			// Called only after the hide, slide and show stages have all finished.
			if (callback != null) callback();
		}
		
		public IEnumerator PlayAlignmentHide(System.Action callback)
		{
			// A running show clip is stopped first; if hide is already playing it is not
			// restarted, only waited on.
			if (this.statusContentAnim.IsPlaying("UnitIconAlignmentShow") == true)
			{
				this.statusContentAnim.Stop("UnitIconAlignmentShow");
			}
				
			if (this.statusContentAnim.IsPlaying("UnitIconAlignmentHide") == false)
			{
				this.statusContentAnim.Play("UnitIconAlignmentHide");
				// One frame passes after Play before IsPlaying is polled.
				yield return null;
			}
			
			while (this.statusContentAnim.IsPlaying("UnitIconAlignmentHide") == true)
			{
				// The widget is marked changed every frame while the clip runs, and once after it
				// ends, so NGUI redraws the animated values.
				this.statusContentUIWidget.MarkAsChanged();
				yield return null;
			}
			
			this.statusContentUIWidget.MarkAsChanged();
			
			if (callback != null) callback();
		}
		
		public void StopAlignmentHide()
		{
			if (this.statusContentAnim.IsPlaying("UnitIconAlignmentHide") == true)
			{
				this.statusContentAnim.Stop("UnitIconAlignmentHide");
			}
		}
		
		public IEnumerator PlayAlignmentShow(System.Action callback)
		{
			// Resets the icon colour to white before the show clip starts.
			this.unitController.GetComponent<UnitAppearanceController>().UpdateStatusIconColor(Color.white);
		
			this.statusContentAnim.Play("UnitIconAlignmentShow");
			
			yield return null;
			
			while (this.statusContentAnim.IsPlaying("UnitIconAlignmentShow") == true)
			{
				this.statusContentUIWidget.MarkAsChanged();
				yield return null;
			}
			
			this.statusContentUIWidget.MarkAsChanged();
			
			if (callback != null) callback();
		}
		
		public IEnumerator Slide(float offsetX, System.Action callback)
		{		
			Action<float> onUpdate = (val) =>
			{
				bool updateStatusIcon = true;
				
				// While no alignment is running and a battle has a defending unit, a unit standing
				// in the defender's area keeps its current offset and its icon is not
				// repositioned.
				if (warFieldController.IsAligningUnits == false && warFieldController.WarField.CurrentBattle != null && warFieldController.WarField.CurrentBattle.DefendingUnit != null)
				{
					uint attackedAreaID = warFieldController.WarField.CurrentBattle.DefendingUnit.CurrentArea.ID;
					if (this.unit.CurrentArea != null && this.unit.CurrentArea.ID == attackedAreaID)
					{
						updateStatusIcon = false;
					}
				}
				
				if (updateStatusIcon == true)
				{
					this.CurrentSlideOffset = val;
					
					this.unitController.UpdateStatusIconPosition();
				}
			};
			
			Action onComplete = () =>
			{
				this.isSlidingStatusIcon = false;
			};
			
			// The tween always starts from 0, not from CurrentSlideOffset, and eases out to
			// offsetX over 0.8 / 6 ≈ 0.133 seconds.
			Hashtable param = global::iTween.Hash(
				 "from", 	0.0f
				,"to", 		offsetX
				,"easetype",iTween.EaseType.easeOutQuint
				,"time", 	0.8f / 6.0f
				,"onupdate",onUpdate
				,"oncomplete",onComplete
			);
			
			// ValueTo changes nothing on the status icon itself; the value reaches this code only
			// through onupdate.
			global::iTween.ValueTo(statusIconGameObject, param);
			
			this.isSlidingStatusIcon = true;
			
			// Waits at least one frame, then until the completion callback clears the flag.
			yield return null;
			while (this.isSlidingStatusIcon == true)
			{
				yield return null;
			}
			
			if (callback != null) callback();
		}
	}
}
