namespace Landetix.Library
{
	public static class SecuritySetting
	{
		/// <summary> The master that lists the SHA-1 of each signed build of the app. </summary>
		public const string SignatureSha1MasterName = "SignatureSha1Master";
	}
}
