namespace Landetix.Library
{
	/// <summary>
	/// The device the game runs on. The build for iOS devices defines UNITY_IPHONE; every other
	/// build is the Android one.
	/// </summary>
	public static class DeviceInformation
	{
		public enum Platform
		{
			Android,
			AndroidDebug,
			AndroidOwnStore,
			AndroidOwnStoreDebug,
			iPhone,
			iPod,
			iPad,
			/// <summary>Any iOS device (iPhone, iPod or iPad).</summary>
			iOS,
			/// <summary>Any iOS device (iPhone, iPod or iPad).</summary>
			IOS,
		}

		public static Platform GetPlatform()
		{
#if UNITY_IPHONE
			return Platform.iPhone;
#else
			return Platform.Android;
#endif
		}

		public static bool IsPlatform(Platform platform)
		{
			Platform current = GetPlatform();
			if (platform == Platform.iOS || platform == Platform.IOS)
				return current == Platform.iPhone || current == Platform.iPod || current == Platform.iPad;
			return current == platform;
		}
	}
}
