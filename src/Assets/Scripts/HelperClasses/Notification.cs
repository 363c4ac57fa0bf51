/*
 * A timed message with a colour and a screen slot, where existTime starts at 8 and each PushDown
 * moves the target yPos down 40, so two pushes give 80.
 */
using UnityEngine;

namespace HelperClasses
{
	public class Notification {
		public float existTime;
		public float currentYPos;
		public float yPos;
		public int location;

		public string noteInfo = string.Empty;
		public float yOffset = 40f;
		public Color displayColour = Color.white;

		public Notification (string newString, Color newColour, int newLoc)
		{
			noteInfo = newString;
			displayColour = newColour;
			existTime = 8f;
			location = newLoc;
		}

		public void PushDown()
		{
			yPos += yOffset;
		}
	}
}
