/*
 * Nine power-of-two values, one for each axis of translation, rotation and scale, so they can be
 * combined with bitwise OR.
 */
namespace Landetix.GameComponent.Common
{
	public enum MotionIgnoreTargetFlag
	{
		TransX	= 0x01,
		TransY	= 0x02,
		TransZ	= 0x04,
		RotX	= 0x08,
		RotY	= 0x10,
		RotZ	= 0x20,
		ScaleX	= 0x40,
		ScaleY	= 0x80,
		ScaleZ	= 0x100,
    }
}
