namespace Landetix.GameComponent.Common.ImageEffect
{
	public static class ImageEffectSetting
	{
		/// <summary>
		/// Image effects are cut on low spec devices.
		/// </summary>
		public static bool IsDisableImageEffect()
		{
			return DeviceSpec.IsLowSpecDevice;
		}
	}
}
