/*
 * Manages the reward panel for one area. The panel holds a parent object that loot cells are added
 * under, a title label for the cleared area, and alpha fades for showing and hiding.
 * GetInitializer runs first: it makes the panel fully transparent at once and lays out the grid.
 * Display and Hide then fade the panel in or out over 0.2 seconds and call back when the tween
 * finishes.
 */
using UnityEngine;
using System.Collections;
using TeldaRel;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Battle;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.NPCWarField.Model;
using Landetix.GameComponent.NPCWarField.Model.Unit;
using Landetix.Dao;
using Landetix.Model.Item;

namespace Landetix.GameComponent.NPCWarField.Controller
{
	public class NPCRewardDetailController : GameBehaviour
	{
		[SerializeField]
		private GameObject lootCandidatesParent;
		[SerializeField]
		private GameObject lootCandidtatesNothingLabel;
		[SerializeField]
		private UILabel titlaLabel;

		public IArea TargetArea{get;set;}
		// Use this for initialization
		private void Start ()
		{
		}
		
		// Update is called once per frame
		private void Update ()
		{
		}

		public IEnumerator GetInitializer()
		{
			// A duration of 0 sets alpha to 0 at once, so the panel starts invisible until
			// something fades it in.
			TweenAlpha.Begin(this.gameObject,0,0);
			UIGrid grid = this.lootCandidatesParent.GetComponent<UIGrid>();
			grid.Reposition();
			yield break;
		}

		public void UpdateTitle()
		{
			// The title is built from the area number, so area 3 gives "第3陣クリア報酬". If either the
			// area or the label is missing, the title is left unchanged.
			if(TargetArea != null && titlaLabel != null)titlaLabel.text = "第"+TargetArea.AreaNumber+"陣クリア報酬";
		}

		public GameObject GetParentRootForLootCandidates()
		{
			return lootCandidatesParent;
		}

		public void Display(System.Action onComplete = null){
			Debug.Log("Display");
			TweenAlpha tween = TweenAlpha.Begin(this.gameObject,0.2f,1.0f);
			// The callback is optional and null is allowed. It runs only after the fade completes,
			// not when the fade starts.
			tween.AddOnFinished(()=>{if(onComplete != null)onComplete();});
		}

		public void Hide(System.Action onComplete = null){
			Debug.Log("Hide");
			TweenAlpha tween = TweenAlpha.Begin(this.gameObject,0.2f,0);
			tween.AddOnFinished(()=>{if(onComplete != null)onComplete();});
		}
	}
}
