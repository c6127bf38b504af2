namespace Landetix.GameComponent.Common.Sound
{
	/// <summary>
	/// The game's sounds by name, each its bank and event, for DeALAudio.Play.
	/// </summary>
	public static class AudioCollection
	{
		public struct Sound
		{
			public readonly string BankName;

			public readonly string EventName;

			public Sound(string bankName, string eventName)
			{
				BankName = bankName;
				EventName = eventName;
			}
		}

		public static class CommonUISE
		{
			public static readonly Sound Select_Normal = new Sound("CommonUISE", "Select_Normal");
		}
	}
}
