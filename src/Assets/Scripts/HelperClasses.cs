using UnityEngine;

namespace HelperClasses{
	/// <summary>
	/// An object to store the start and end objects for the lines being drawn
	/// </summary>
	public class Line {
		public bool enabled;
		public Transform start;
		public Transform end;
		public Color startColour = new Color(1,1,1,1);
		public Color endColour = new Color(1,1,1,1);
		public float endMargin = 0f;
		public float existTime = 0.1f;
		/// <summary>
		/// Initializes a new instance of the <see cref="HelperClasses+Line"/> class.
		/// </summary>
		/// <param name="newStart">New start.</param>
		/// <param name="newEnd">New end.</param>
		public Line(Transform newStart, Transform newEnd){
			enabled = true;
			existTime = 0.1f;
			start = newStart;
			end = newEnd;
		}
		public Line(Transform newStart, Transform newEnd, float newMargin){
			enabled = true;
			existTime = 0.1f;
			start = newStart;
			end = newEnd;
			endMargin = newMargin;
		}
		public Line(Transform newStart, Transform newEnd, Color newStartColour, Color newEndColour){
			enabled = true;
			existTime = 0.1f;
			start = newStart;
			end = newEnd;
			startColour = newStartColour;
			endColour = newEndColour;
		}
		public Line(Transform newStart, Transform newEnd, Color newStartColour, Color newEndColour, float newMargin){
			enabled = true;
			existTime = 0.1f;
			start = newStart;
			end = newEnd;
			startColour = newStartColour;
			endColour = newEndColour;
			endMargin = newMargin;
		}
		/// <summary>
		/// Converts the Line to it's text equivalent of the start and end coordinates
		/// </summary>
		/// <returns>string start - startposition, end - endposition</returns>
		public override string ToString(){
			// Needs both start and end set, because a missing one throws here.
			return "Start- " + start.position + ", End- " + end.position;
		}
		/// <summary>
		/// Determines whether two lines are the same, since lines a-b is the same as line b-a
		/// </summary>
		/// <returns><c>true</c>, if is equal, <c>false</c> otherwise.</returns>
		/// <param name="other">Other Line.</param>
		public bool isEqual(Line other){
			// Compares Transform references, not positions. Two lines between different objects at
			// the same spot are not equal.
			if (other.start == start && other.end == end || other.end == start && other.start == end) {
				return true;
			}
			return false;
		}
	}
	/// <summary>
	/// A draw command for a circle.  It is a single transform, which will be the centerpoint.
	/// </summary>
	public class Circle {
		public bool enabled = true;
		public Transform location;
		public Color colour = new Color(1,1,1,1);
		public float existTime = 0.1f;
		public Circle(Transform newLoc){
			enabled = true;
			existTime = 0.1f;
			location = newLoc;
		}
		public Circle(Transform newLoc, Color newCol){
			enabled = true;
			existTime = 0.1f;
			location = newLoc;
			colour = newCol;
		}
		/// <summary>
		/// Determines whether two Circles are equal, since it is only the location we need, the other values irrelevant
		/// </summary>
		/// <returns><c>true</c>, if is equal, <c>false</c> otherwise.</returns>
		/// <param name="other">Other Circle.</param>
		public bool isEqual(Circle other){
			// Only the location reference counts. Colour, existTime and enabled are ignored.
			if (other.location == location) {
				return true;
			}
			return false;
		}
	}
	/// <summary>
	/// A draw command for a triangle that will rotate about the Y axis.  Transforms rotation will be the plane, and the Y axis is world space.
	/// </summary>
	public class Triangle {
		public bool enabled = true;
		public Transform location;
		public Color colour = new Color(1,1,1,1);
		public float rotSpeed = 20f;
		public float existTime = 0.1f;
		public Triangle(Transform newLoc){
			// Unlike lines and circles, triangles start disabled with an existTime of 4, and they
			// stay hidden until enabled is set.
			enabled = false;
			existTime = 4f;
			location = newLoc;
		}
		public Triangle(Transform newLoc, float newSpeed, Color newCol){
			enabled = false;
			existTime = 4f;
			location = newLoc;
			colour = newCol;
			rotSpeed = newSpeed;
		}
		public bool isEqual(Triangle other){
			// Reference equality only, so two triangles on the same transform are different.
			if (other == this){
				return true;
			}
			return false;
		}
	}
	/// <summary>
	/// A connection object - HYPERROAD
	/// </summary>
	public class Connection {
		/// <summary>
		/// The parameterless constructor leaves the connection invalid. GetTarget then logs an
		/// error and returns null, so call GetValid first.
		/// </summary>
		private bool valid = false;
		private Transform target;
		public Connection(){
			
		}
		public Connection(Transform newTarget){
			target = newTarget;
			valid = true;
		}
		public Transform GetTarget(){
			if (valid) {
				return target;
			}
			Debug.LogError ("This Connection is INVALID");
			return null;
		}
		public bool GetValid(){
			return valid;
		}

	}
}
