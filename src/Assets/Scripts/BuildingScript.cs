/*
 * Slides this object's local position between the origin and the position it starts with, driven
 * by a 0-to-1 progress value. Start records that start position and begins a fade-in. Fading in
 * takes one second and fading out half a second. ManualFade sets the progress directly.
 */
using UnityEngine;

public class BuildingScript : MonoBehaviour {
	float existTime = 0f;
	bool fadingIn = false;
	bool fadingOut = false;
	Vector3 TargetPosition;
	// Use this for initialization
	void Start () {
		TargetPosition = transform.localPosition;
		FadeIn ();
	}
	
	public void FadeIn() {
		fadingIn = true;
		fadingOut = false;
		existTime = 0;
	}
	public void BuildingFadeOut() {
		fadingIn = false;
		fadingOut = true;
		existTime = 1f;
	}
	public void ManualFade(float newTime) {
		existTime = newTime;
	}
	
	// Update is called once per frame
	void Update () {
		if (fadingIn) {
			existTime += Time.deltaTime;
			if (existTime >= 1f) {
				existTime = 1f;
				fadingIn = false;
			}
		}
		if (fadingOut) {
			existTime -= Time.deltaTime * 2;
			if (existTime <= 0f) {
				existTime = 0f;
				fadingOut = false;
			}
		}
		// Progress 0 puts the object at the origin and 1 at TargetPosition; 0.25 puts it a quarter
		// of the way along. Vector3.Lerp clamps values outside 0 to 1, including any from
		// ManualFade.
		transform.localPosition = Vector3.Lerp (Vector3.zero, TargetPosition, existTime);
	}
}
