namespace Landetix.GameComponent.Pvp.Model
{
	//==========================================================================
	//! Marks the child object that holds the opponent of the last battle; its IPvpOpponent sits
	//! on the same object and is found through it.
	public interface IPvpLastOpponent
	{
	}
}
