using System.IO;
using UnityEngine;

namespace Landetix.GameComponent.Common
{
	public static class Util
	{
		/// <summary>
		/// Deletes what the game has cached on the device (the files under the temporary cache
		/// folder, such as downloaded asset bundles), so they are fetched again.
		/// </summary>
		public static void DeleteDeviceCache()
		{
			DirectoryInfo cache = new DirectoryInfo(Application.temporaryCachePath);
			if (!cache.Exists)
			{
				return;
			}
			foreach (FileInfo file in cache.GetFiles())
			{
				file.Delete();
			}
			foreach (DirectoryInfo directory in cache.GetDirectories())
			{
				directory.Delete(true);
			}
		}
	}
}
