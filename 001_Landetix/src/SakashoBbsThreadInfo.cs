/// <summary>
/// What a message board thread is made with or changed to.
/// </summary>
public class SakashoBbsThreadInfo
{
	public string Title { get; set; }
	public string Detail { get; set; }
	public string ThreadGroup { get; set; }
	public int MinCommentBytes { get; set; }
	public int MaxCommentBytes { get; set; }
	public int MaxComments { get; set; }
	public int ExpireDays { get; set; }
	public int ThreadScore { get; set; }
	public int[] ReadPlayerIds { get; set; }
	public int[] WritePlayerIds { get; set; }
	public int[] UpdatePlayerIds { get; set; }
	public int ApplyOwnerBlacklist { get; set; }
}
