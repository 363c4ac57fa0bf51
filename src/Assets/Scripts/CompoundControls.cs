/*
 * Draws a label and then a horizontal slider of the same size directly to its right, returning the
 * slider value in the range 0 to the given maximum. The overloads differ only in the slider
 * styles.
 */
using UnityEngine;

public class CompoundControls : MonoBehaviour {
	public static float LabelSlider(Rect screenRect, float sliderValue, float sliderMaxValue, string labelText){
		GUI.Label(screenRect, labelText);
		// Rect is a struct, so this shift changes only the local copy, not the caller's rectangle.
		screenRect.x += screenRect.width;
		sliderValue = GUI.HorizontalSlider(screenRect, sliderValue, 0, sliderMaxValue);
		return sliderValue;
	}
	public static float LabelSlider(Rect screenRect, float sliderValue, float sliderMaxValue, string labelText, GUIStyle slider, GUIStyle thumb){
		GUI.Label(screenRect, labelText);
		screenRect.x += screenRect.width;
		sliderValue = GUI.HorizontalSlider(screenRect, sliderValue, 0, sliderMaxValue, slider, thumb);
		return sliderValue;
	}
}
