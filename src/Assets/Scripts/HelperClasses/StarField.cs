/*
 * Wraps the array of star transforms and answers graph questions through each star's StarScript,
 * with indices being positions in that array. Select lights up rings of neighbours outward from
 * one star. TraceRoute finds a fewest-jump path by running the breadth-first DepthSearch for the
 * hop count, then the depth-first RecursiveTrace limited to it. GetNClosestValid picks nearby
 * unreserved stars by distance.
 */
using UnityEngine;

namespace HelperClasses
{
	public class StarField {
		
		private Transform[] stars;

		public StarField(Transform[] newStars)
		{
			stars = newStars;
		}
		
		public StarScript GetStarAtIndex(int i)
		{
			return stars[i].GetComponent<StarScript>();
		}
		public void DeselectAll()
		{
			for (int i = 0; i < stars.Length; i++)
			{
				stars[i].GetComponent<StarScript>().TurnOff();
			}
		}
		public void Capture(int index, PlayerScript newOwner)
		{
			stars[index].GetComponent<StarScript>().Capture(newOwner);
		}
		public void CycleUpdate()
		{
			for (int i = 0; i < stars.Length; i++)
			{
				stars[i].GetComponent<StarScript>().StarUpdate();
			}
		}
		public void DrawColours()
		{
			for (int i = 0; i < stars.Length; i++)
			{
				stars[i].GetComponent<StarScript>().LightUp(1, 1, true, new Transform[0]);
			}
		}
		public void Select(int depth, int index, bool on)
		{
			// outerSelect is the current ring, innerSelect holds every star from earlier rings and
			// is passed to LightUp, and the stars LightUp returns form the next ring. The level
			// counts down, so depth 3 lights the centre at 3, its ring at 2 and the next ring at
			// 1.
			Transform[] outerSelect = {stars[index]};
			Transform[] innerSelect = new Transform[0];
			for (int j = 0 ; j < depth; j++)
			{
				Transform[] inbetweens = new Transform[0];
				for (int i = 0; i < outerSelect.Length; i ++)
				{
					Transform[] newSelect = outerSelect[i].GetComponent<StarScript>().LightUp(depth - j, depth, on, innerSelect);
					// Newly returned stars go before those already gathered for the next ring.
					Transform[] temp = new Transform[newSelect.Length + inbetweens.Length];
					for(int k = 0; k < temp.Length; k ++)
					{
						if (k < newSelect.Length)
							temp[k] = newSelect[k];
						else
							temp[k] = inbetweens[k - newSelect.Length];
					}
					inbetweens = temp;
				}
				Transform[] temp2 = new Transform[outerSelect.Length + innerSelect.Length];
				for(int k = 0; k < temp2.Length; k ++)
				{
					if (k < outerSelect.Length)
						temp2[k] = outerSelect[k];
					else
						temp2[k] = innerSelect[k - outerSelect.Length];
				}
				innerSelect = temp2;
				outerSelect = inbetweens;
			}
		}
		public FleetItinerary TraceRoute(int targetLocation, int index, int depth)
		{
			// best is the hop count plus one, or 0 when the target is out of reach, and 0 makes
			// RecursiveTrace return null, giving an empty itinerary.
			int best = DepthSearch(stars[index], stars[targetLocation], depth);
			Line[] theRoute = RecursiveTrace(stars[index], stars[index], stars[targetLocation], best);

			Transform[] destinations = new Transform[0];

			if (theRoute != null)
			{
				// The first line is a start-to-start segment and is skipped, and the ends of the
				// rest are the stops. For a direct neighbour, best is 2 and the single stop is the
				// target.
				destinations = new Transform[theRoute.Length - 1];
				for (int i = 1; i < theRoute.Length; i++ )
				{
					destinations[i - 1] = theRoute[i].end;
				}
			}
			return new FleetItinerary(destinations);
		}

		/// <summary>
		/// Depth-first search bounded by depth, so with best from DepthSearch it can only succeed
		/// on a path with the fewest jumps. Each route found is prefixed with the segment leading
		/// into current.
		/// </summary>
		private Line[] RecursiveTrace(Transform previous, Transform current, Transform target, int depth)
		{
			if (depth == 0)
				return null;
			if (current == target)
			{
				Line[] end = {new Line(previous, current, Color.red, Color.red, 0.4f)};
				return end; 
			}
			Transform[] connections = current.GetComponent<StarScript>().GetConnectedTransforms();
			for (int i = 0; i < connections.Length; i++)
			{
				Line[] result =  RecursiveTrace(current, connections[i], target, depth - 1);
				if (result != null)
				{
					Line[] route = new Line[result.Length + 1];
					for (int j = 0; j < route.Length; j ++)
					{
						if (j == 0)
						{
							route[j] = new Line(previous, current, Color.red, Color.red, 0.4f);
						}
						else
							route[j] = result[j - 1];
					}
					return route;
				}
			}
			return null;
		}
		private int DepthSearch(Transform core, Transform target, int depth)
		{
			Transform[] toSearch = {core};
			for (int i = 0; i < depth; i++)
			{
				Transform[] inbetweens = new Transform[0];
				for (int j = 0; j < toSearch.Length; j++)
				{
					// The start itself is level 0, so finding it returns 1.
					if (toSearch[j] == target)
						return i+1;
					Transform[] newSelect = toSearch[j].GetComponent<StarScript>().GetConnectedTransforms();
					Transform[] temp = new Transform[newSelect.Length + inbetweens.Length];
					for(int k = 0; k < temp.Length; k ++)
					{
					if (k < newSelect.Length)
					temp[k] = newSelect[k];
					else
					temp[k] = inbetweens[k - newSelect.Length];
					}
					inbetweens = temp;
				}
				toSearch = inbetweens;
			}
			return 0;
		}

		public Transform[] GetNClosestValid(int n, Transform me, float maxDist)
		{
			Transform[] allStars = new Transform[stars.Length];
			for (int i = 0; i < allStars.Length; i++)
			{
				allStars[i] = stars[i];
			}
			float[] distances = new float[allStars.Length];
			for (int i = 0; i < allStars.Length; i++)
			{
				distances[i] = (me.position - allStars[i].position).magnitude;
			}
			// Sorts the copied stars by their distances, keeping both arrays aligned.
			System.Array.Sort(distances, allStars);

			// The star itself sits at distance zero and should sort first, and the loop below
			// skips index 0.
			if (allStars[0] != me)
			{
				Debug.LogError("OH SHI...... There's a star here that ISN'T ME");
			}

			Transform[] nClosest = new Transform[n];
			int numFound = 0;
			for (int i = 1; i < allStars.Length && numFound < n; i++)
			{
				// Skips reserved stars and stars farther than maxDist.
				if (!allStars[i].GetComponent<StarScript>().GetReserved() && distances[i] <= maxDist)
				{
					nClosest[numFound++] = allStars[i];
				}
			}
			// With fewer matches than n the array is shortened, so n 3 with two matches returns
			// two stars.
			if (numFound != n)
			{
				Transform[] correct = new Transform[numFound];
				for (int i = 0; i < correct.Length; i++)
				{
					correct[i] = nClosest[i];
				}
				return correct;
			}
			return nClosest;
		}
	}
}
