/*
 * Sort direction stored in a byte: Asc is 1 and Desc is 2.
 */
namespace Landetix.Model.Character
{
	public enum Order : byte
	{
		Asc = 1,
		Desc = 2,
	}
}
