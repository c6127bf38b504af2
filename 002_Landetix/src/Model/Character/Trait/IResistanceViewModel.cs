/*
 * Name and description text for showing one resistance.
 */
namespace Landetix.Model.Character.Trait
{
	public interface IResistanceViewModel
	{
		string Name {get;}
		string Description {get;}
	}
}
