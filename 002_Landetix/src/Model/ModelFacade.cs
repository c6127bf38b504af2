using System;
using System.Collections.Generic;

namespace Landetix.Model
{
	/// <summary>
	/// Hands out one shared instance of each model class, built on first use.
	/// </summary>
	public static class ModelFacade
	{
		private static readonly Dictionary<Type, object> models = new Dictionary<Type, object>();

		public static T Get<T>() where T : class
		{
			object model;
			if (!models.TryGetValue(typeof(T), out model))
			{
				model = Activator.CreateInstance(typeof(T));
				models[typeof(T)] = model;
			}
			return (T)model;
		}
	}
}
