/*
 * Counts down one queued building's construction in cycles.
 */
using UnityEngine;

namespace HelperClasses
{
	public class QueuedBuilding {
		private BuildingType kind;
		private int cyclesRemaining;
		private bool isBuilding;
		private int totalBuildTime;

		public QueuedBuilding(BuildingType newBuilding, int buildTime)
		{
			isBuilding = false;
			kind = newBuilding;
			cyclesRemaining = buildTime;
			totalBuildTime = buildTime;
		}
		public BuildingType GetBuildingType()
		{
			return kind;
		}
		public bool CheckIsBuilding()
		{
			return isBuilding;
		}
		/// <summary>
		/// With 1 of 4 cycles left this gives 0.75.
		/// </summary>
		public float GetBuildProportion()
		{
			return 1.0f - ((float)cyclesRemaining / (float)totalBuildTime);
		}
		public int GetTimeRemaining()
		{
			return cyclesRemaining;
		}
		/// <summary>
		/// Checks and advances in one call. With buildTime 3, calls return false three times (2, 1,
		/// 0 left) and true on the fourth, and the first call marks it as building.
		/// </summary>
		public bool IsFinished()
		{
			if (cyclesRemaining == 0)
				return true;
			cyclesRemaining--;
			isBuilding = true;
			return false;
		}
	}
}
