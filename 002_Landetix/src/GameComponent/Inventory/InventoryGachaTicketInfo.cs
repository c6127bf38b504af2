/*
 * One row in a gacha ticket list. Callers set Name, PossesionCount and ThumbnailPath, then call
 * Rebuild to push them into whichever of the thumbnail, name label and number widgets are
 * assigned. Setting the properties alone changes nothing on screen.
 */
using Landetix.Library.Resource;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common.UI;
using UnityEngine;

namespace Landetix.GameComponent.Inventory
{
/// <summary>
/// ガチャ券の1クラスのみを表示するクラス
/// </summary>
[RequireComponent(typeof(UIWidget))]
public class InventoryGachaTicketInfo : GameBehaviour
{
	private string name = "ガチャ券";
    private uint possesionCount = 0;
	private string thumbnailPath = string.Empty;
	
	[SerializeField]
	private UIThumbnail thumbnail = null;
	[SerializeField]
	private UILabel nameLabel = null;
	[SerializeField]
    private UINumber posessionNumber = null;
	[SerializeField]
	private Collider dragInputHandleCollision = null;
	
	public string Name
	{
        get { return name; }
        set { name = value; }
	}
    public uint PossesionCount
    {
        get { return possesionCount; }
        set { possesionCount = value; }
    }
	public string ThumbnailPath
	{
		get { return thumbnailPath; }
		set { thumbnailPath = value; }
	}
	
	public void Open()
	{
	}
	
	public void Rebuild()
	{
		if(thumbnail != null)
		{
			thumbnail.ThumbnailPath = thumbnailPath;
		}
		if(nameLabel != null)
		{
			nameLabel.text = name;
		}
		if(posessionNumber != null)
		{
            // Casts to int for the number widget; a count above int.MaxValue would come out
            // negative.
            posessionNumber.Number = (int)possesionCount;
		}
	}
}
}// namespace
