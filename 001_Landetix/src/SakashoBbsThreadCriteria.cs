/// <summary>
/// Conditions of SakashoBbs.GetThreads; Op says how they combine (0: all must hold), and a null
/// member is no condition.
/// </summary>
public class SakashoBbsThreadCriteria
{
	public int Op { get; set; }
	public int? ThreadOwnerId { get; set; }
	public string ThreadGroup { get; set; }
	public bool ExcludeBlockedThreads { get; set; }
}
