/*
 * Moves a camera rig. The rig eases toward a fixed point or a tracked transform, and its child
 * camera eases along local z to a target distance. Axis input turns the rig, and it spins slowly
 * around y before Begin or after timeTillIdleRotate seconds without input. Other code steers it
 * only through SetPos, TrackPos and SetDistance.
 */
using UnityEngine;

public class SpaceCamOrbit : MonoBehaviour {
	
	private Transform camTransform;
	
	private float targetX;
	private float targetY;
	private float targetDistance = 1000f;
	
	private float idleTime;
	public float timeTillIdleRotate = 15f;
	private float idleSpeed = -20f;
	
	private Vector3 targetPos = Vector3.zero;	// Camera Target
	private Transform objectToTrack;
	private bool trackingAThing;
	
	private float trackSpeed = 1f;
	private float targetTrackSpeed;
	
	private bool gameStarted;
	
	void Start () {
		camTransform = GetComponentInChildren<Camera>().transform;
	}
	
	public void Begin() {
		gameStarted = true;
		idleTime = timeTillIdleRotate;
		targetDistance = 100f;
	}
	
	public void SetDistance(float newDist) {
		targetDistance = newDist;
	}
	
	public void TrackPos(Transform trackingObject) {
		objectToTrack = trackingObject;
		trackingAThing = true;
		targetTrackSpeed = 10f;
	}
	public void SetPos(Vector3 newPos) {
		trackingAThing = false;
		targetPos = newPos;
		targetTrackSpeed = 1f;
	}
	
	void Update () {
		// trackSpeed eases toward 10 when tracking and 1 for a fixed point, so switching modes
		// changes the speed gradually.
		trackSpeed = Mathf.Lerp(trackSpeed, targetTrackSpeed, Time.deltaTime);
		if(trackingAThing) {
			transform.position = Vector3.Lerp(transform.position, objectToTrack.position, Time.deltaTime * trackSpeed);
		}
		else {
			transform.position = Vector3.Lerp(transform.position, targetPos, Time.deltaTime * trackSpeed);
		}
		
		// The distance is stored as negative local z: a target of 120 moves z toward -120.
		float newDist = Mathf.Lerp(camTransform.localPosition.z, -targetDistance, Time.deltaTime);
		camTransform.localPosition = new Vector3(camTransform.localPosition.x, camTransform.localPosition.y, newDist);
		
		if(gameStarted) {
			UpdateInput();
		}
		else {
			idleTime -= Time.deltaTime;
			// The spin ramps up as idleTime goes negative. At -0.5 it is Lerp(0, -20, 0.5), which
			// gives -10 degrees per second; it reaches -20 at -1 or below.
			float idleLerp = Mathf.Lerp(0f, idleSpeed, -idleTime);
			transform.Rotate(0f, idleLerp * Time.deltaTime, 0f);
		}
	}
	
	void UpdateInput() {
		targetY = -Input.GetAxis("Horizontal") * Time.deltaTime * 100f;
		targetX = Input.GetAxis("Vertical") * Time.deltaTime * 100f;
		transform.Rotate(targetX, targetY, 0f);
		
		// Idle Rotation
		if(Input.GetAxis("Horizontal") == 0 && Input.GetAxis("Vertical") == 0) {
			idleTime -= Time.deltaTime;
		}
		else {
			idleTime = timeTillIdleRotate;
		}
		if(idleTime <= 0) {
			float idleLerp = Mathf.Lerp(0f, idleSpeed, -idleTime);
			transform.Rotate(0f, idleLerp * Time.deltaTime, 0f);
		}
		
	}
}
