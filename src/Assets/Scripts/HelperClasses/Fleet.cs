/*
 * Models one player's fleet as it moves from star to star, with a strength value, an itinerary of
 * destinations and a state machine that alternates between waiting in a system and jumping to the
 * next one. Each CycleUpdate advances the counters, re-registers the fleet with the star it
 * arrives at and pulls the next destination from the itinerary. SetOrders passes orders on to the
 * engine, while a path of star indices received through SetRecieving and then SetIndexN is what
 * replaces the itinerary. SetEngine must run before any method that uses engine.
 */
using UnityEngine;

namespace HelperClasses
{
	public class Fleet {
		public bool selected;

		private float dudes;
		/// <summary>
		/// Fraction of strength dealt as attack power, so 50 dudes give 5.
		/// </summary>
		private float attackStrength = 0.1f;

		private Transform atStar;
		private Transform toStar;
		private Transform prevStar;

		private PlayerScript owner;
		private FleetItinerary itinerary = new FleetItinerary(new Transform[0]);
		private int distanceJumped;
		/// <summary>
		/// SetEngine overwrites this from engine.rules.jumpTime, so 3 holds only until then.
		/// </summary>
		private int jumpTime = 3;
		private int howLongInSystem;
		/// <summary>
		/// Cycles a fleet stays at a star after arriving before it starts its next jump.
		/// </summary>
		private int inSystemTime = 2;

		private FleetItinerary projectedItinerary;

		public GameEngine engine;

		private bool jumping;
		private bool travelling;
		private bool waiting;

		private Line[] currentPathLines = new Line[0];
		/// <summary>
		/// Lets DrawFleetPath add the lines only when they are not drawn and remove them only when
		/// they are.
		/// </summary>
		private bool drawingCurrent = false;
		private Line[] projectedPathLines = new Line[0];
		private bool drawingProjected = false;
		/// <summary>
		/// Target of the last DrawProjectedPath call; an unchanged target reuses projectedItinerary
		/// instead of tracing again.
		/// </summary>
		private Transform currentPathTarget;

		private bool recievingPath;
		private int[] recievingStarIndicies = new int[0];

		public Fleet (PlayerScript newOwner, float newDudes, Transform newLoc)
		{
			owner = newOwner;
			dudes = newDudes;
			atStar = newLoc;
			toStar = newLoc;
		}
		/// <summary>
		/// Lines are built from atStar when drawing turns on, and turning off removes those same
		/// Line objects from lineControl.
		/// </summary>
		public void DrawFleetPath(bool turnOn, Color drawColour)
		{
			if (turnOn && !drawingCurrent)
			{
				currentPathLines = itinerary.GetPathLines(atStar, drawColour);
				for (int i = 0; i < currentPathLines.Length; i++)
				{
					engine.lineControl.AddLine(currentPathLines[i]);
				}
				drawingCurrent = true;
			}
			if (!turnOn && drawingCurrent)
			{
				for (int i = 0; i < currentPathLines.Length; i++)
				{
					engine.lineControl.RemoveLine(currentPathLines[i]);
				}
				drawingCurrent = false;
			}
		}
		/// <summary>
		/// After this, SetIndexN must fill slots 0 to numToRecieve - 1, and filling the last slot
		/// triggers the new orders.
		/// </summary>
		public void SetRecieving(int numToRecieve)
		{
			recievingPath = true;
			recievingStarIndicies = new int[numToRecieve];
		}
		public void SetIndexN(int n, int index)
		{
			if (recievingPath)
			{
				recievingStarIndicies[n] = index;
			}

			// Filling the last slot converts the indices to star transforms through engine.stars
			// and applies them as the itinerary.
			if (n == recievingStarIndicies.Length - 1) {
				Transform[] newDest = new Transform[recievingStarIndicies.Length];
				for (int i = 0; i < newDest.Length; i++) 
				{
					newDest[i] = engine.stars.GetStarAtIndex(recievingStarIndicies[i]).transform;
					FleetItinerary newItin = new FleetItinerary(newDest);
					SetOrdersRemote(newItin);
				}
				recievingPath = false;
			}
		}
		public Transform GetAtStar ()
		{
			return atStar;
		}
		/// <summary>
		/// An unchanged target returns the cached itinerary and only clears the drawing when asked.
		/// A null target clears the projection, reselects the star to depth 3 and returns an empty
		/// itinerary. Any other target is retraced. The current path is shown at half brightness,
		/// so red (1,0,0) becomes (0.5,0,0).
		/// </summary>
		public FleetItinerary DrawProjectedPath(bool turnOn, Color drawColour, Transform pathTarget)
		{
			if (pathTarget == currentPathTarget)
			{
				if (!turnOn && drawingProjected)
				{
					for (int i = 0; i < projectedPathLines.Length; i++)
					{
						engine.lineControl.RemoveLine(projectedPathLines[i]);
					}
					engine.stars.Select(3, atStar.GetComponent<StarScript>().GetIndex(), true);
					drawingProjected = false;
				}
				return projectedItinerary;
			}
			if (pathTarget == null && drawingProjected)
			{
				for (int i = 0; i < projectedPathLines.Length; i++)
				{
					engine.lineControl.RemoveLine(projectedPathLines[i]);
				}
				drawingProjected = false;
				engine.stars.Select(3, atStar.GetComponent<StarScript>().GetIndex(), true);
				DrawFleetPath(true, new Color(drawColour.r/2, drawColour.g/2, drawColour.b/2));
				return new FleetItinerary(new Transform[0]);
			}
			DrawFleetPath(true, new Color(drawColour.r/2, drawColour.g/2, drawColour.b/2));
			for (int i = 0; i < projectedPathLines.Length; i++)
			{
				engine.lineControl.RemoveLine(projectedPathLines[i]);
			}
			drawingProjected = false;
			if (turnOn && !drawingProjected && pathTarget != null)
			{
				// TraceRoute takes the target index first and the start index second, and depth 6
				// allows routes of at most five jumps.
				projectedItinerary = engine.stars.TraceRoute(pathTarget.GetComponent<StarScript>().GetIndex(), atStar.GetComponent<StarScript>().GetIndex(), 6);
				projectedPathLines = projectedItinerary.GetPathLines(atStar, drawColour);
				for (int i = 0; i < projectedPathLines.Length; i++)
				{
					engine.lineControl.AddLine(projectedPathLines[i]);
				}
				drawingProjected = true;
			}
			currentPathTarget = pathTarget;
			return projectedItinerary;
		}
		public void LandHere()
		{
			// Hands the whole strength to the star before unregistering the fleet.
			atStar.GetComponent<StarScript>().LandFleet(dudes);
			Destroy();
		}
		public float GetStrength()
		{
			return dudes;
		}
		public float GetAttackPower()
		{
			return dudes * attackStrength;
		}
		public PlayerScript GetOwner()
		{
			return owner;
		}
		public void SetEngine(GameEngine newEngine)
		{
			engine = newEngine;
			jumpTime = engine.rules.jumpTime;
		}
		/// <summary>
		/// Leaves the itinerary unchanged and passes the order to engine.SetFleetOrders.
		/// </summary>
		public void SetOrders(FleetItinerary newItinerary)
		{
			engine.SetFleetOrders(this, newItinerary);
		}
		/// <summary>
		/// Inside this class, only SetIndexN calls this.
		/// </summary>
		private void SetOrdersRemote(FleetItinerary newItinerary)
		{
			itinerary = newItinerary;
			toStar = itinerary.GetNextDest();
			travelling = true;
			waiting = true;
			distanceJumped = 0;
		}
		/// <summary>
		/// Clamps strength at zero, and the next CycleUpdate then removes the fleet.
		/// </summary>
		public void DepleteStrength(float damage)
		{
			dudes -= damage;

			Debug.Log ("Fleet Took " + damage + " damage, now at strength " + dudes);
			if (dudes <= 0)
			{
				Debug.Log("Fleet Died");
				dudes = 0;
			}
		}
		public void Withdraw()
		{
			// A fleet that has never completed a jump has no previous star and ignores the order.
			if (prevStar == null)
				return;
			Transform[] withdrawalPath = new Transform[1];
			withdrawalPath[0] = prevStar;
			SetOrders(new FleetItinerary(withdrawalPath));
		}
		public void CycleUpdate()
		{
			if (dudes <= 0)
			{
				Destroy();
				return;
			}
			// GetNextDest keeps returning the last destination, so after arriving there toStar
			// equals atStar and travel stops.
			if (toStar == atStar)
			{
				travelling = false;
			}
			if (itinerary != null && travelling)
			{
				if (jumping)
				{
					distanceJumped++;
					if (distanceJumped >= jumpTime)
					{
						prevStar = atStar;
						atStar = toStar;
						toStar = itinerary.GetNextDest();
						// Set to -1 because the waiting block below runs in the same cycle and
						// raises it to 0. With inSystemTime 2, the fleet leaves two cycles after
						// its arrival cycle.
						howLongInSystem = -1;
						jumping = false;
						waiting = true;

						//update stuff
						atStar.GetComponent<StarScript>().AddFleet(this);
					}
				}
				if (waiting)
				{
					howLongInSystem++;
					// On departure the drawn path is hidden and the fleet is removed from the star
					// it leaves.
					if (howLongInSystem >= inSystemTime)
					{
						DrawFleetPath(false, Color.red);
						jumping = true;
						waiting = false;

						//update more stuff
						atStar.GetComponent<StarScript>().RemoveFleet(this);
					}
				}
			}
		}

		public void Merge(Fleet fleetToMergeIn)
		{
			// A fleet with a different owner is left untouched.
			if (fleetToMergeIn.owner == owner)
			{
				dudes += fleetToMergeIn.dudes;
				fleetToMergeIn.Destroy();
			}
		}

		public void Destroy()
		{
			// Unregisters from the star, then the owner, then the engine.
			atStar.GetComponent<StarScript>().RemoveFleet(this);
			owner.RemoveFleet(this);
			engine.RemoveFleet(this);
		}
	}
	
}
