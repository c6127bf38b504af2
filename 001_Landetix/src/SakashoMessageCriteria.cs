/// <summary>
/// Conditions of SakashoMessageQueue.GetMessageQueues; a null Label takes every label.
/// </summary>
public class SakashoMessageCriteria
{
	public int? Label { get; set; }
}
