/*
 * Puts an item name into a label and fades it in by playing the object's Fadein clip.
 */
using UnityEngine;

namespace Landetix.GameComponent.WarFieldResult
{
public class ItemNameController : GameBehaviour {
	[SerializeField]
	private UILabel nameLabel;

	public void SetName(string name)
	{
		nameLabel.text = name;
	}
	
	public void Show()
	{
		Animation anim = GetComponent<Animation>();
		anim.Play("Fadein");
	}
}
}
