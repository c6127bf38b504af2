/*
 * Keeps the user's skip-battle preference in the event model, and reads it back from there.
 */
using System;
using System.Collections;
using Landetix.Events.Common.UserEventData;

namespace Landetix.GameComponent.Pvp.Model
{
	public class PvpEventUserSetting : GameBehaviour, IPvpUserSetting
	{
		private PvpUserEventSchemeDataModel userEventSchemeDataModel;

		#region IPvpUserSetting implementation

		public void Initialize(PvpUserEventSchemeDataModel userEventSchemeDataModel)
		{
			this.userEventSchemeDataModel = userEventSchemeDataModel;
		}
		
		/// <summary>
		/// Passes the negation of the current flag to SetSkipBattle and reports true to callback
		/// once the value is written.
		/// </summary>
		public void ToggleSkipBattle(Action<bool> callback)
		{
			SetSkipBattle(!IsSkipBattleEnabled, () => callback(true));
		}
		
		private void SetSkipBattle(bool value, Action callback)
		{
			StartCoroutine(this.SetSkipBattleRoutine(value, callback));
		}
		
		/// <summary>
		/// Only the in-memory model is changed; persisting it is left to a later save.
		/// </summary>
		private IEnumerator SetSkipBattleRoutine(bool value, Action callback)
		{
			this.userEventSchemeDataModel.SkipBattle = value;
			if (callback != null)
			{
				callback();
			}
			yield break;
		}
		#endregion
		
		#region IPvpUserSetting implementation
		
		public bool IsSkipBattleEnabled
		{
			get
			{
				return this.userEventSchemeDataModel.SkipBattle;
			}
		}
		#endregion
	}
}
