/*
 * Plays a one-off cut-in that announces a player's rating grade, in one of three variants: an
 * initial grade, a promotion or a demotion. A caller can start a variant directly. It can also
 * first Reserve a grade and a rating difference, then later call ShowReservedCutIn, which picks
 * the variant from the stored values. Each variant activates the object, shows its own child
 * object and the grade sprites, and asks the cut-in UI to play its animation. It then polls once
 * per frame until the UI's completion callback fires, invokes the caller's callback and hides the
 * object again.
 */
namespace Landetix.GameComponent.Pvp.Controller
{
	using System;
	using System.Collections;
	using Landetix.GameComponent.Pvp.UI;
	using UnityEngine;

	public class PvpUserRatingGradeChangeCutInController : GameBehaviour
	{
		[SerializeField] private PvpUserRatingGradeChangeCutInUI pvpUserRatingGradeChangeCutInUI;
		[SerializeField] private GameObject initialGameObject;
		[SerializeField] private GameObject upGameObject;
		[SerializeField] private GameObject downGameObject;
		[SerializeField] private UISprite[] ratingGradeSprites;

		/// <summary>
		/// Reserve sets this. Initialize, ShowReservedCutIn and every routine on start clear it, so
		/// IsReserved tells whether a reserved cut-in is still waiting to be shown.
		/// </summary>
		private bool isReserved;
		private string ratingGrade;
		private int ratingDiff;
		private bool isInitial;

		public bool IsReserved
		{
			get { return this.isReserved; }
		}

		public void Initialize()
		{
			this.gameObject.SetActive(false);
			this.ratingGrade = null;
			this.isInitial = false;
			this.ratingDiff = 0;
			this.isReserved = false;
		}

		public void Reserve(string ratingGrade, int ratingDiff, bool isInitial = false)
		{
			this.ratingGrade = ratingGrade;
			this.ratingDiff = ratingDiff;
			this.isInitial = isInitial;
			this.isReserved = true;
		}

		public void ShowReservedCutIn(Action callback)
		{
			// isInitial wins over the sign of ratingDiff. With ratingDiff 0 and no initial flag,
			// nothing is shown and the callback runs at once. Example: Reserve("B", -12) leads to
			// the down-grade cut-in.
			this.isReserved = false;
			if (this.isInitial)
			{
				this.ShowInitialCutIn(this.ratingGrade, callback);
			}
			else if (this.ratingDiff > 0)
			{
				this.ShowUpGradeCutIn(this.ratingGrade, callback);
			}
			else if (this.ratingDiff < 0)
			{
				this.ShowDownGradeCutIn(this.ratingGrade, callback);
			}
			else
			{

				if (callback != null)
					callback();
			}
			// The fields can be cleared right after a cut-in starts because each routine received
			// the grade as an argument and does not read the field.
			this.ratingGrade = null;
			this.isInitial = false;
			this.ratingDiff = 0;
		}

		public void ShowInitialCutIn(string ratingGrade, Action callback)
		{
			// A coroutine cannot be started on an inactive object, so the object is activated
			// before StartCoroutine.
			this.gameObject.SetActive(true);
			this.StartCoroutine(this.ShowInitialCutInRoutine(ratingGrade, callback));
		}

		private IEnumerator ShowInitialCutInRoutine(string ratingGrade, Action callback)
		{
			this.isReserved = false;
			this.initialGameObject.SetActive(true);
			this.upGameObject.SetActive(false);
			this.downGameObject.SetActive(false);
			this.UpdateRatingGradeSprite(ratingGrade);
			// The UI's completion callback flips this local. The loop below yields one frame at a
			// time until then, so the caller's callback never runs before the UI reports
			// completion.
			var waiting = true;
			this.pvpUserRatingGradeChangeCutInUI.PvpGrade(() => { waiting = false; });
			while (waiting)
			{
				yield return null;
			}
			// The caller's callback runs before the object is deactivated. Deactivating it also
			// stops this coroutine, so that step has to stay last.
			if (callback != null)
			{
				callback();
			}
			this.gameObject.SetActive(false);

			yield break;
		}

		public void ShowUpGradeCutIn(string ratingGrade, Action callback)
		{
			this.gameObject.SetActive(true);
			this.StartCoroutine(this.ShowUpGradeCutInRoutine(ratingGrade, callback));
		}

		private IEnumerator ShowUpGradeCutInRoutine(string ratingGrade, Action callback)
		{
			this.isReserved = false;
			this.initialGameObject.SetActive(false);
			this.upGameObject.SetActive(true);
			this.downGameObject.SetActive(false);
			this.UpdateRatingGradeSprite(ratingGrade);
			var waiting = true;
			this.pvpUserRatingGradeChangeCutInUI.PvpGradeUp(() => { waiting = false; });
			while (waiting)
			{
				yield return null;
			}
			if (callback != null)
			{
				callback();
			}
			this.gameObject.SetActive(false);

			yield break;
		}

		public void ShowDownGradeCutIn(string ratingGrade, Action callback)
		{
			this.gameObject.SetActive(true);
			this.StartCoroutine(this.ShowDownGradeCutInRoutine(ratingGrade, callback));
		}

		private IEnumerator ShowDownGradeCutInRoutine(string ratingGrade, Action callback)
		{
			this.isReserved = false;
			this.initialGameObject.SetActive(false);
			this.upGameObject.SetActive(false);
			this.downGameObject.SetActive(true);
			this.UpdateRatingGradeSprite(ratingGrade);
			var waiting = true;
			this.pvpUserRatingGradeChangeCutInUI.PvpGradeDown(() => { waiting = false; });
			while (waiting)
			{
				yield return null;
			}
			if (callback != null)
			{
				callback();
			}
			this.gameObject.SetActive(false);

			yield break;
		}

		/// <summary>
		/// Every sprite in ratingGradeSprites gets the same name: the grade appended to a fixed
		/// prefix. Grade "A" gives "PvpIconRankBigA", and a null grade gives just "PvpIconRankBig".
		/// </summary>
		private void UpdateRatingGradeSprite(string ratingGrade)
		{
			Array.ForEach(this.ratingGradeSprites, sprite => sprite.spriteName = string.Format("PvpIconRankBig{0}", ratingGrade));
		}
	}
}
