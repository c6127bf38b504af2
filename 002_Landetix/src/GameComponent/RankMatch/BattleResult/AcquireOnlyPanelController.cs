using UnityEngine;
using System.Collections;

namespace Landetix.GameComponent.RankMatch.BattleResult
{
	/// <summary>
	/// Panel shown once the player has chosen to take the reward: it shows the total won, and its
	/// button (wired to BattleResultWinController.OnClickAcquireOnly) appears only after the
	/// panel has opened, so it cannot be pressed mid-fade.
	/// </summary>
	public class AcquireOnlyPanelController : GameBehaviour
	{
		[SerializeField] private PointLetterController pointLetterController;
		[SerializeField] private GameObject acquireButtonObject;

		private void Awake()
		{
			GetComponent<AnimatedAlpha>().alpha = 0;
			acquireButtonObject.SetActive(false);
		}

		public void Initialize(BattleResultWinModel winModel)
		{
			pointLetterController.Initialize(winModel.TotalWon);
		}

		public IEnumerator OpenAnimation()
		{
			Animation anim = GetComponent<Animation>();
			anim.Play("Fadein");
			while (anim.isPlaying) {
				yield return null;
			}
		}

		public IEnumerator StartAnimation()
		{
			acquireButtonObject.SetActive(true);
			yield return null;
		}
	}
}
