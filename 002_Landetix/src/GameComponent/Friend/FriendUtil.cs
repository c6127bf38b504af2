using System;
using System.Collections;
using System.Text;
using UnityEngine;

namespace Landetix.GameComponent.Friend
{
	/// <summary>
	/// Helpers shared by the friend screens.
	/// </summary>
	public static class FriendUtil
	{
		/// <summary>
		/// Instantiates prefab under parent as a UI child: placed at the given local position and
		/// rotation, at scale one, on the parent's layer.
		/// </summary>
		public static T InstantiateChildUI<T>(Transform parent, T prefab, Vector3 localPosition = default(Vector3), Quaternion localRotation = default(Quaternion)) where T : Component
		{
			T instance = (T)UnityEngine.Object.Instantiate(prefab);
			Transform t = instance.transform;
			t.parent = parent;
			t.localPosition = localPosition;
			t.localRotation = localRotation;
			t.localScale = Vector3.one;
			instance.gameObject.layer = parent.gameObject.layer;
			return instance;
		}

		/// <summary>
		/// Plays the named clip and calls onFinish once it has stopped playing.
		/// </summary>
		public static IEnumerator PlayAnimWithCallback(Animation anim, string animationName, Action onFinish)
		{
			if (anim != null && anim.Play(animationName))
			{
				while (anim.IsPlaying(animationName))
				{
					yield return null;
				}
			}
			if (onFinish != null)
			{
				onFinish();
			}
		}

		/// <summary>
		/// Whether a player's grade, as their data held it at their last play (seconds), can still
		/// be the current one: grades are decided when a rank match closes, so it is shown when they
		/// played after the last rank match closed, or when none has closed yet.
		/// </summary>
		public static bool IsShowGradeEstimate(long lastPlayTime)
		{
			var lastClosed = Landetix.Model.RankMatch.RmcSystemAPI.GetLastClosedRankMatchEvent(DateUtil.UnixTimeAsSecs());
			return lastClosed == null || lastPlayTime * 1000 >= lastClosed.ClosedAt;
		}

		/// <summary>
		/// Turns the ASCII digits of num into full-width digits; other characters are kept.
		/// </summary>
		public static string GetWideCharNumberString(string num)
		{
			StringBuilder sb = new StringBuilder(num.Length);
			foreach (char c in num)
			{
				sb.Append(c >= '0' && c <= '9' ? (char)('\uFF10' + (c - '0')) : c);
			}
			return sb.ToString();
		}
	}
}
