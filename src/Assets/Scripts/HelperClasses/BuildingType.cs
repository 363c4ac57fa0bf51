/*
 * Five building kinds; GameScene makes prefabs for only the first four.
 */
namespace HelperClasses
{
	public enum BuildingType
	{
		GROWTH, BATTERY, HIVE, SPIRE, TERRAFORMER
	}
}
