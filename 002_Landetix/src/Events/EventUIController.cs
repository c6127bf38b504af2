/*
 * Locks every LockButton under this object unless both the City and ReturnToWorldMapFromWarField
 * tutorials are cleared; nothing here unlocks them.
 */
using TeldaRel;
using Landetix.GameComponent.Tutorial;
using System.Runtime.CompilerServices;

namespace Landetix.Events {
	public class EventUIController : GameBehaviour
	{
		public EventUIController ()
		{}
		
		public void Initialize ()
		{
			if (!Singleton<TutorialDirector>.Instance.IsCleared(TutorialID.City)
	            || !Singleton<TutorialDirector>.Instance.IsCleared(TutorialID.ReturnToWorldMapFromWarField)) {
				var buttons = GetComponentsInChildren<LockButton>();
				foreach (var button in buttons) {
					button.Lock();
				}
			}
		}
	}
}
