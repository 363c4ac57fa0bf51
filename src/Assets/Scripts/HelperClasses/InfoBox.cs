/*
 * Holds the state of one on-screen information panel tied to a star transform: its info, line
 * colour, scroll and grid selection, tooltip, and a rotation that runs from 0 (closed) to 60
 * (open). RotUp and RotDown only set direction flags and leave rotation itself unchanged.
 */
using UnityEngine;

namespace HelperClasses
{
	public class InfoBox {

		private InfoType type;
		public bool enabled;
		public Transform location;
		public GameObject[] lines;
		public StarInfo info;
		public Color lineColour = new Color(1,1,1,1);
		public Vector3 topCorner = new Vector3(0,0,0);
		public Vector3 iconPlace = Vector3.zero;
		public bool rotatingUp;
		public bool rotatingDown;
		public float rotation;
		public Vector2 scrollPosition = Vector2.zero;
		public int selectedInGrid;
		public string lastTooltip = string.Empty;
		
		public float buildQueueScrollValue;

		public float existTime = 0.1f;
		
		public InfoBox(Transform newLoc, StarInfo newInfo, InfoType newType)
		{
			location = newLoc;
			info = newInfo;
			existTime = 0.1f;
			enabled = true;
			type = newType;
		}
		public InfoBox(Transform newLoc, StarInfo newInfo, Color newColour, InfoType newType)
		{
			location = newLoc;
			info = newInfo;
			existTime = 0.1f;
			lineColour = newColour;
			enabled = true;
			type = newType;
		}

		public void RotUp()
		{
			// When already fully open at exactly 60 this plays no sound and changes no flags.
			if (rotation == 60.0f)
				return;
			AudioSource.PlayClipAtPoint(info.openSound, Vector3.zero);
			rotatingDown = false;
			rotatingUp = true;
		}

		public void RotDown()
		{
			if (rotation == 0.0f)
				return;
			
			rotatingUp = false;
			rotatingDown = true;
		}
		
		public InfoType GetInfoType()
		{
			return type;
		}
		
		/// <summary>
		/// Two boxes match when they share location and info type, and every other field is
		/// ignored.
		/// </summary>
		public bool isEqual(InfoBox other)
		{
			if (other.location == location && other.type == type)
				return true;
			return false;
		}
	}
}
