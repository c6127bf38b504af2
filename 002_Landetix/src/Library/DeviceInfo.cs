using Landetix.GameComponent.Common;

namespace Landetix.Library
{
	/// <summary>
	/// What the start-up asks of the device: whether it is low spec, and whether its OS is one the
	/// game supports.
	/// </summary>
	public static class DeviceInfo
	{
		/// <summary> The oldest OS version the game runs on. </summary>
		public const string MinimumOSVersion = "4.0";

		public static bool IsLowSpecDevice
		{
			get { return DeviceSpec.IsLowSpecDevice; }
		}

		public static bool IsSupportedDevice
		{
			get { return DeviceSpec.CheckVersion(MinimumOSVersion); }
		}
	}
}
