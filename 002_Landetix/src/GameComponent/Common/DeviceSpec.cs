using System;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Landetix.GameComponent.Common
{
	/// <summary>
	/// What the device can do: its memory ranks it as low or very low spec (effects are cut down on
	/// such devices), and its OS version. SetupSettingsBasedOnDeviceSpec reads the device once.
	/// </summary>
	public static class DeviceSpec
	{
		/// <summary> Memory (MB) under which a device is low spec. </summary>
		private const int LowSpecMemorySize = 1536;

		/// <summary> Memory (MB) under which a device is very low spec. </summary>
		private const int VeryLowSpecMemorySize = 1024;

		private static bool isSetup;
		private static bool isLowSpecDevice;
		private static bool isVeryLowSpecDevice;

		/// <summary> Marks touches on screen, for debugging (debug builds only). </summary>
		public static bool IsTouchDebugView { get; set; }

		public static GUIStyle TouchDebugViewStyle { get; set; } = new GUIStyle();

		public static bool IsLowSpecDevice
		{
			get
			{
				SetupSettingsBasedOnDeviceSpec();
				return isLowSpecDevice;
			}
		}

		public static bool IsVeryLowSpecDevice
		{
			get
			{
				SetupSettingsBasedOnDeviceSpec();
				return isVeryLowSpecDevice;
			}
		}

		public static void SetupSettingsBasedOnDeviceSpec()
		{
			if (isSetup)
			{
				return;
			}
			isSetup = true;
			int memory = SystemInfo.systemMemorySize;
			isVeryLowSpecDevice = memory < VeryLowSpecMemorySize;
			isLowSpecDevice = memory < LowSpecMemorySize;
		}

		/// <summary> Whether the OS version is the given one ("4.4") or later. </summary>
		public static bool CheckVersion(string version)
		{
			Match match = Regex.Match(SystemInfo.operatingSystem, @"\d+(\.\d+)*");
			Version osVersion;
			Version required;
			if (!match.Success || !Version.TryParse(Pad(match.Value), out osVersion) || !Version.TryParse(Pad(version), out required))
			{
				return false;
			}
			return osVersion >= required;
		}

		private static string Pad(string version)
		{
			return version.Contains(".") ? version : version + ".0";
		}
	}
}
