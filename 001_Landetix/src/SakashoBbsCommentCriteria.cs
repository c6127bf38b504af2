/// <summary>
/// Conditions of SakashoBbs.GetThreadComments: a WriterId of 0 takes every writer.
/// </summary>
public class SakashoBbsCommentCriteria
{
	public int WriterId { get; set; }
	public bool ExcludeDeleted { get; set; }
}
