namespace Landetix.GameComponent.Common
{
	/// <summary>
	/// Stand-in for the app store's settings: the store is not rebuilt, and this build has no
	/// store page, so there is no URL to open.
	/// </summary>
	public static class AppStoreSetting
	{
		public static string GetStoreUrl()
		{
			return null;
		}
	}
}
