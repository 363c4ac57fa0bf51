/*
 * Serializable bundle of the tunable game settings: field size, victory share, connection limits,
 * population caps, generation, upkeep, build times, terraform time, prices and timing. The copy
 * constructor copies each field, and all of them are value types, so the copy is independent of
 * its source. A field added here must also be added there to be carried over.
 */
using System;

namespace HelperClasses
{
	[Serializable()]
	public class StarRules
	{
		public int numInField;

		public float victoryPercentage;

		public float fieldRadius;

		public int maxConnections;
		public float maxConnectionDistance;
		
		public float maxHivePop;
		public float maxSpirePop;
		
		public float hiveGeneration;
		public float spireGeneration;
		
		public float hiveUpkeep;
		public float spireUpkeep;
		public float batteryUpkeep;
		
		public int growthBuildTime;
		public int batteryBuildTime;
		public int hiveBuildTime;
		public int spireBuildTime;

		public int terraformTime;
		
		public float batteryPrice;
		public float hivePrice;
		public float spirePrice;

		public float cycleTime;
		/// <summary>
		/// Fleet.SetEngine copies this into the fleet's jumpTime.
		/// </summary>
		public int jumpTime;
		
		public StarRules (){}

		public StarRules(StarRules copyThis)
		{
			numInField = copyThis.numInField;
			victoryPercentage = copyThis.victoryPercentage;
			fieldRadius = copyThis.fieldRadius;
			
			maxConnections = copyThis.maxConnections;
			maxConnectionDistance = copyThis.maxConnectionDistance;
			
			maxHivePop = copyThis.maxHivePop;
			maxSpirePop = copyThis.maxSpirePop;
			
			hiveGeneration = copyThis.hiveGeneration;
			spireGeneration = copyThis.spireGeneration;
			
			hiveUpkeep = copyThis.hiveUpkeep;
			spireUpkeep = copyThis.spireUpkeep;
			batteryUpkeep = copyThis.batteryUpkeep;
			
			growthBuildTime = copyThis.growthBuildTime;
			batteryBuildTime = copyThis.batteryBuildTime;
			hiveBuildTime = copyThis.hiveBuildTime;
			spireBuildTime = copyThis.spireBuildTime;
			
			terraformTime = copyThis.terraformTime;
			
			batteryPrice = copyThis.batteryPrice;
			hivePrice = copyThis.hivePrice;
			spirePrice = copyThis.spirePrice;
			
			cycleTime = copyThis.cycleTime;
			jumpTime = copyThis.jumpTime;
		}
	}
}
