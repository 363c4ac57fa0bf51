/*
 * Static registry of named screen rectangles, used to tell whether the mouse is over any of them.
 */
using UnityEngine;
using System.Collections.Generic;

namespace HelperClasses
{
	public static class UI
	{
		public static RegisteredRects registeredRects = new RegisteredRects();
		
		public static bool isMouseOverGUI{
			get{
				foreach(KeyValuePair<string, Rect> pair in registeredRects)
				{
					Rect r = pair.Value;
					Vector3 flippyMouse = Input.mousePosition;
					// Input.mousePosition counts y from the bottom while GUI rects count from the
					// top, so at height 600 a mouse y of 100 becomes 500.
					flippyMouse.y = Screen.height - flippyMouse.y;
					if (r.Contains (flippyMouse))
					{
						return true;
					}
				}
				return false;
			}
		}
		
		public sealed class RegisteredRects : Dictionary<string, Rect>
		{
			/// <summary>
			/// An empty registry gives an empty string.
			/// </summary>
			public string toString
			{
				get { 
					string output = string.Empty;
					foreach(var pair in this)
				    {
						output += ("[" + pair.Key + ":" + pair.Value + "]");
					}
					return output;
				}
			}
		}
	}

	
}
