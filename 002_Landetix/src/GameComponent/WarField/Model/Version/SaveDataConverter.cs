using System;
using System.Collections.Generic;

namespace Landetix.GameComponent.WarField.Model.Version
{
	/// <summary>
	/// Brings a war field's save data from an older version up to the current one, one version at
	/// a time: the step to version N is the IVersion named VersionN in this namespace. The data is
	/// converted in place and takes each new version number as it goes.
	/// </summary>
	public class SaveDataConverter
	{
		private IWarField warField;
		private int fromVersion;
		private int toVersion;

		public SaveDataConverter(IWarField warField, int fromVersion, int toVersion)
		{
			this.warField = warField;
			this.fromVersion = fromVersion;
			this.toVersion = toVersion;
		}

		/// <summary>
		/// False when a step has no converter or its converter fails.
		/// </summary>
		public bool Process(Dictionary<string, object> saveData)
		{
			for (int version = fromVersion + 1; version <= toVersion; version++)
			{
				Type type = GetType().Assembly.GetType(string.Format("{0}.Version{1}", GetType().Namespace, version));
				if (type == null || !typeof(IVersion).IsAssignableFrom(type))
				{
					UnityEngine.Debug.LogWarning(string.Format("No converter of saveData to version {0} for war field {1}", version, warField.ID));
					return false;
				}
				if (!((IVersion)Activator.CreateInstance(type)).ConvertSaveData(saveData))
				{
					return false;
				}
				saveData["Version"] = version;
			}
			return true;
		}
	}
}
