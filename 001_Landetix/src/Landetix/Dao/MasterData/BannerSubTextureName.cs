/*
 * Banner sub-texture names numbered from 1: Monday to Sunday are 1 to 7, Everyday 8,
 * WarFieldTicket 9.
 */
namespace Landetix.Dao.MasterData
{
	public enum BannerSubTextureName
	{
		Monday = 1,
		Tuesday,
		Wednesday,
		Thursday,
		Friday,
		Saturday,
		Sunday,
		Everyday,
		WarFieldTicket
	}
}
