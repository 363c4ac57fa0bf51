/*
 * Holds the ordered star transforms a fleet should visit and consumes them front first.
 * GetPathLines turns them into connected segments for drawing, and GetIntArray turns them into
 * star indices.
 */
using UnityEngine;

namespace HelperClasses
{
	public class FleetItinerary {

		private Transform[] destinations;
		public FleetItinerary(Transform[] newDest)
		{
			destinations = newDest;
		}
		/// <summary>
		/// Starting from A with destinations [B, C], the lines are A to B and B to C, and no
		/// destinations give no lines.
		/// </summary>
		public Line[] GetPathLines(Transform currentStar, Color drawColour)
		{
			if (destinations.Length <= 0) {
				return new Line[0];
			}
			Line[] lines = new Line[destinations.Length];
			for (int i = 0; i < lines.Length; i++)
			{
				if (i == 0)
				{
					Debug.Log("Setting up path number 0");
					lines[i] = new Line(currentStar, destinations[i], drawColour, drawColour);
				}
				else
				{
					Debug.Log("Setting up path number " + i);
					lines[i] = new Line(destinations[i - 1], destinations[i], drawColour, drawColour);
				}
			}
			return lines;
		}
		public int[] GetIntArray()
		{
			int[] starIndices = new int[destinations.Length];
			for (int i = 0; i < starIndices.Length; i ++)
			{
				starIndices[i] = destinations[i].GetComponent<StarScript>().GetIndex();
			}
			return starIndices;
		}
		/// <summary>
		/// Pops the front destination but keeps the last one, so [B, C] yields B, then C, then C
		/// again.
		/// </summary>
		public Transform GetNextDest()
		{
			if (destinations.Length == 1)
				return destinations[0];
			Transform[] newDest = new Transform[destinations.Length - 1];
			Transform output = destinations[0];
			for (int i = 0; i < newDest.Length; i++)
			{
				newDest[i] = destinations[i+1];
			}
			destinations = newDest;
			
			return output;
		}
	}
}
