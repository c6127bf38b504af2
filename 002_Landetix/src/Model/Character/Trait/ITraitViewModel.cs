/*
 * Display data for one trait, including IsOpened and its open condition text.
 */
namespace Landetix.Model.Character.Trait
{
	public interface ITraitViewModel
	{
		TraitType TraitType {get;}
		
		string Name {get;}
		string Description {get;}
		
		bool IsOpened {get;}
		
		bool IsInheritable {get;}
		string OpenCondition {get;}
	}
}
