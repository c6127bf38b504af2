using UnityEngine;

namespace Landetix.GameComponent.WarField.Model
{
	/// <summary>
	/// Base of the war field's models (areas, units, players...): a game component that also
	/// answers IModelBase through its Unity members.
	/// </summary>
	public abstract class ModelBase : GameBehaviour, IModelBase
	{
		protected ModelBase()
		{
		}

		public GameObject GetGameObject()
		{
			return base.gameObject;
		}

		Component IModelBase.GetComponent(System.Type type)
		{
			return base.GetComponent(type);
		}

		GameObject IModelBase.gameObject
		{
			get { return base.gameObject; }
		}
	}
}
