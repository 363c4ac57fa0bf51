/*
 * Pairs a chat name with its colour, defaulting to an empty name and opaque white.
 */
using UnityEngine;

namespace HelperClasses
{
	public class ChatInfo
	{
		public string name = string.Empty;
		public Color colour = new Color(1, 1, 1, 1);
		
		public ChatInfo()
		{
		}
		
		public ChatInfo(string newName, Color newColour)
		{
			name = newName;
			colour = newColour;
		}
	}
}
