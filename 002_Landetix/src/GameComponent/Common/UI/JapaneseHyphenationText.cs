namespace Landetix.GameComponent.Common.UI
{
	/// <summary>
	/// The JapaneseHyphenation of a description text; its text is broken into lines the same way.
	/// </summary>
	public class JapaneseHyphenationText : JapaneseHyphenation
	{
	}
}
