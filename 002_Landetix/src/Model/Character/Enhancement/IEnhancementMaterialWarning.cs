/*
 * A warning about an enhancement material; its one member is the message text.
 */
namespace Landetix.Model.Character.Enhancement
{
	public interface IEnhancementMaterialWarning
	{
		string Message {get;}
	}
}
