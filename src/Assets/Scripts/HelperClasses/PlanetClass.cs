/*
 * Five planet classes, in the order of GameScene's colour and texture arrays.
 */
namespace HelperClasses
{
	public enum PlanetClass
	{
		BARREN, DESERT, TERRESTRIAL, AQUATIC, JUNGLE
	}
}
