using System;
using UnityEngine;
using Landetix.GameComponent.WarField.Model;
using Landetix.Library.Resource;

namespace Landetix.GameComponent.WarField.Controller
{
	/// <summary>
	/// One skill of the skill panel: its name and remaining uses, a button that raises Click, and
	/// the fades and moves the panel plays on it (shown, hidden, moved onto the selection marker when
	/// chosen, moved back when the choice is cancelled).
	/// </summary>
	public class SkillPanelCellController : GameBehaviour
	{
		private const float Duration = 0.2f;

		[SerializeField]
		private ButtonController buttonController;
		[SerializeField]
		private UILabel nameLabel;
		[SerializeField]
		private UILabel remainingCapacityLabel;

		private GameObject positionOnSelectedMarker;
		private Vector3 initialLocalPosition;

		public event Action Click = delegate {
		};

		public ISkill Skill { get; private set; }

		public void Initialize(ISkill skill, GameObject positionOnSelectedMarker, IResourceCache resourceCache)
		{
			Skill = skill;
			this.positionOnSelectedMarker = positionOnSelectedMarker;
			initialLocalPosition = transform.localPosition;
			buttonController.Initialize(true);
			buttonController.Click += () => Click();
		}

		/// <summary>
		/// Shows the skill as it is now; a skill that cannot be used cannot be pressed.
		/// </summary>
		public void Setup()
		{
			nameLabel.text = Skill.Name;
			remainingCapacityLabel.text = string.Format("{0}/{1}", Skill.RemainingCapacity, Skill.Capacity);
			buttonController.Enabled = !Skill.IsLocked && Skill.CanUse();
		}

		public void Show(Action callback = null)
		{
			Fade(1.0f, callback);
		}

		public void Hide(Action callback = null)
		{
			Fade(0.0f, callback);
		}

		public void Select(Action callback = null)
		{
			Move(TweenPosition.Begin(gameObject, Duration, positionOnSelectedMarker.transform.position, true), callback);
		}

		public void Cancel(Action callback = null)
		{
			Move(TweenPosition.Begin(gameObject, Duration, initialLocalPosition), callback);
		}

		private void Fade(float alpha, Action callback)
		{
			TweenAlpha tween = TweenAlpha.Begin(gameObject, Duration, alpha);
			tween.SetOnFinished(delegate
			{
				if (callback != null)
				{
					callback();
				}
			});
		}

		private void Move(TweenPosition tween, Action callback)
		{
			tween.SetOnFinished(delegate
			{
				if (callback != null)
				{
					callback();
				}
			});
		}
	}
}
