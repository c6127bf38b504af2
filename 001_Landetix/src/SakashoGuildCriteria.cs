/// <summary>
/// Search conditions of SakashoGuild.SearchGuilds; a null member is left out of the request.
/// </summary>
public class SakashoGuildCriteria
{
	public string Name { get; set; }
	public int? PointFrom { get; set; }
	public int? PointTo { get; set; }
	public int? GuildPolicyId { get; set; }
	public int? MasterPlayerId { get; set; }
	public int? SortKey { get; set; }
	public int? SortOrder { get; set; }
}
