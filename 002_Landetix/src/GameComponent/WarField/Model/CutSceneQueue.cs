using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.WarField.Model.Command;
using Landetix.Model.CutScene;
using Landetix.Model.WarField;

namespace Landetix.GameComponent.WarField.Model
{
	/// <summary>
	/// The cut scenes waiting to be shown on the war field, in the order they came. An event's cut
	/// scene is the war field's scene of that event, which plays only once.
	/// </summary>
	public class CutSceneQueue : ModelBase, ICutSceneQueue
	{
		private IWarField warField;
		private Queue<ICutScene> cutScenes = new Queue<ICutScene>();

		public void Initialize(IWarField warField)
		{
			this.warField = warField;
		}

		public void Enqueue(ICutScene cutScene)
		{
			cutScenes.Enqueue(cutScene);
		}

		public void Enqueue(List<ICutScene> cutScenes)
		{
			cutScenes.ForEach(Enqueue);
		}

		public void Enqueue(WarFieldEventMasterEntry warFieldEventMaster)
		{
			Enqueue(new List<WarFieldEventMasterEntry> { warFieldEventMaster });
		}

		public void Enqueue(List<WarFieldEventMasterEntry> warFieldEventMasters)
		{
			warFieldEventMasters.ForEach(eventMaster =>
				Enqueue(warField.GetCutScenes((WarFieldEventType)eventMaster.Type, each => each.ID == eventMaster.ID)));
		}

		/// <summary>
		/// Null once the queue is empty.
		/// </summary>
		public ICutScene Dequeue()
		{
			return cutScenes.Count > 0 ? cutScenes.Dequeue() : null;
		}

		/// <summary>
		/// The war field plays every queued scene; nothing happens when none waits.
		/// </summary>
		public IEnumerator PlayAll()
		{
			if (cutScenes.Count == 0)
			{
				yield break;
			}
			bool completed = false;
			warField.CommandDispatcher.Dispatch(CommandType.PlayCutScene, this, () => completed = true);
			while (!completed)
			{
				yield return null;
			}
		}
	}
}
