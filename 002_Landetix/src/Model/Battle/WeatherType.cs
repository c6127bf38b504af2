/*
 * Weather kinds; Random is 0 and so is the enum's default value.
 */
namespace Landetix.Model.Battle
{
	
	public enum WeatherType
	{
		Random = 0,
		
		Sunny = 1,
		Croudy = 2,
		Stormy = 3,
	}
}
