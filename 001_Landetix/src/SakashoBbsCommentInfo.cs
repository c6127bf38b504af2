/// <summary>
/// What a message board comment is written with.
/// </summary>
public class SakashoBbsCommentInfo
{
	public string Content { get; set; }
}
