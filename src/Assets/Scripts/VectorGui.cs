/*
 * Draws screen overlays that follow objects in the world: connecting lines, circles, spinning
 * warning triangles and animated info panels. Each tracked item's transform is projected through
 * WorldCam into viewport space, then turned back into world space through this component's own
 * camera, so the overlay sits over the scene. Callers register items with the Add methods. The
 * Remove methods only set enabled to false and existTime to 1. The per-frame Update methods then
 * age each item, fade it out and call the matching Delete method once existTime drops below zero.
 * Info-panel geometry is worked out in Update and stored on each box, and OnGUI draws the panels
 * from that and sends player commands to the GameEngine.
 */
using UnityEngine;
using HelperClasses;

public class VectorGui: MonoBehaviour
{
	
	/// <summary>
	/// Kept index-aligned with circles: circles[i] is the rendered object for trackingCircles[i],
	/// so every insert and removal rebuilds both arrays together.
	/// </summary>
	private HelperClasses.Circle[] trackingCircles = new HelperClasses.Circle[0];
	private GameObject[] circles = new GameObject[0];
	/// <summary>
	/// Kept index-aligned with tris in the same way as the circle arrays.
	/// </summary>
	private HelperClasses.Triangle[] trackingTris = new HelperClasses.Triangle[0];
	private GameObject[] tris = new GameObject[0];
	/// <summary>
	/// Kept index-aligned with lines: lines[i] holds the LineRenderer object drawn for
	/// TrackingLines[i].
	/// </summary>
	private HelperClasses.Line[] TrackingLines = new HelperClasses.Line[0];
	private GameObject[] lines = new GameObject[0];
	/// <summary>
	/// Each box carries its own two connector line objects in InfoBox.lines, so boxes need no
	/// parallel GameObject array.
	/// </summary>
	private InfoBox[] boxes = new InfoBox[0];

	

	/// <summary>
	/// Camera that sees the tracked world objects; positions are projected through it to viewport
	/// coordinates and then unprojected through this object's camera.
	/// </summary>
	public Camera WorldCam;
	/// <summary>
	/// Prefab instantiated for each tracked line and for both connector lines of each info box; its
	/// LineRenderer component is read every frame.
	/// </summary>
	public GameObject Line;
	public GameObject Circle;
	public GameObject triangle;
	/// <summary>
	/// Receives every player command issued from the panels: builds, cancels, launches, landings
	/// and merges.
	/// </summary>
	public GameEngine engine;
	/// <summary>
	/// Stays null until SetPlayer runs; it is compared by reference to decide which star details,
	/// fleet controls and retreat buttons the viewer gets.
	/// </summary>
	private PlayerScript localPlayer;

	/// <summary>
	/// A single field, so every MILMENU panel shares one slider value.
	/// </summary>
	private float dudesToLaunch;
	
	/// <summary>
	/// Serializable so the icon set can be assigned in the inspector; BuildingTypeToTexture and the
	/// panel drawers read from it.
	/// </summary>
	[System.Serializable]
	public class TextureClass
	{
		public Texture2D batteryTex;
		public Texture2D growthTex;
		public Texture2D buildIcon;
		public Texture2D hiveIcon;
		public Texture2D spireIcon;
		public Texture2D terraformIcon;
		public Texture2D milIcon;
		public Texture2D battleIcon;
		public Texture2D retreatIcon;
		public Texture2D launchIcon;
		public Texture2D mergeIcon;
		public Texture2D landIcon;
		public Texture2D pathfindIcon;
	}

	[System.Serializable]
	public class SoundClass
	{
		public AudioClip buttonPress;
		public AudioClip launchFleet;
	
	}

	public TextureClass textures;
	public SoundClass sounds;
	
	public GUISkin CustomSkin;
	
	// Use this for initialization
	void Start ()
	{
	
	}

	/// <summary>
	/// Must be called before ownership checks can match, since localPlayer starts unset.
	/// </summary>
	public void SetPlayer(PlayerScript newPlayer)
	{
		localPlayer = newPlayer;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Each pass ages its items by Time.deltaTime and may compact its arrays; UpdateBoxes also
		// stores topCorner and iconPlace, which the next OnGUI reads.
		UpdateLines();
		UpdateCircles();
		UpdateBoxes ();
		UpdateTriangles ();
	
	}

	void UpdateLines()
	{
		int[] deleteIndexes = new int[0];
		//we want to allow these to delete themselves or be manually deleted
		for (int i = 0; i < TrackingLines.Length; i ++)
		{
			// Mathf.Lerp clamps t to [0,1], so alpha simply equals existTime clamped, e.g.
			// existTime 0.25 gives a quarter-opaque line and anything past 1 stays fully opaque.
			float alpha = Mathf.Lerp(0, 1, TrackingLines[i].existTime);
			Vector3 startLoc = WorldCam.WorldToViewportPoint(TrackingLines[i].start.position);
			Vector3 startLocWorld = camera.ViewportToWorldPoint(startLoc);
			Vector3 endLoc = WorldCam.WorldToViewportPoint(TrackingLines[i].end.position);
			// The end point reuses the start's viewport depth, so both ends lie on one plane in
			// front of the overlay camera.
			Vector3 endLocWorld = camera.ViewportToWorldPoint(new Vector3(endLoc.x, endLoc.y, startLoc.z));

			// Pulls each end in by endMargin toward the other, e.g. start (0,0), end (4,0) and
			// endMargin 1 give a drawn segment from (1,0) to (3,0).
			Vector3 startPos = ((endLocWorld - startLocWorld)/((endLocWorld - startLocWorld).magnitude))*TrackingLines[i].endMargin+startLocWorld;
			Vector3 endPos = ((startLocWorld - endLocWorld)/((startLocWorld - endLocWorld).magnitude))*TrackingLines[i].endMargin+endLocWorld;

			// Index i in lines matches index i in TrackingLines, which is why both arrays are
			// always rebuilt together.
			lines[i].GetComponent<LineRenderer>().SetPosition(0, startPos);
			lines[i].GetComponent<LineRenderer>().SetPosition(1, endPos);
			lines[i].GetComponent<LineRenderer>().SetColors(new Color(TrackingLines[i].startColour.r, TrackingLines[i].startColour.g, TrackingLines[i].startColour.b, TrackingLines[i].startColour.a * alpha), new Color(TrackingLines[i].endColour.r, TrackingLines[i].endColour.g, TrackingLines[i].endColour.b, TrackingLines[i].endColour.a * alpha));

			// Enabled lines keep counting up; disabled ones count down twice as fast, so a line
			// removed at existTime 1 fades out in 0.5 s.
			if (TrackingLines[i].enabled)
			{
				TrackingLines[i].existTime += Time.deltaTime;
			}
			else
			{
				TrackingLines[i].existTime -= Time.deltaTime * 2f;
				if (TrackingLines[i].existTime < 0f)
				{
					// Prepends i, so deleteIndexes ends up in descending order, e.g. expired
					// indexes 1 then 4 give [4, 1].
					int[] newIndexes = new int[deleteIndexes.Length + 1];
					for (int j = 0; j < newIndexes.Length; j++)
					{
						if (j == 0)
						{
							newIndexes[j] = i;
						}
						else
						{
							newIndexes[j] = deleteIndexes[j-1];
						}
					}
					deleteIndexes = newIndexes;
				}
			}
		}

		// Deletion waits until after the loop because DeleteLine replaces TrackingLines and lines
		// with compacted copies.
		for (int i = 0; i < deleteIndexes.Length; i ++)
		{
			DeleteLine(TrackingLines[deleteIndexes[i]]);
		}

		
	}

	/// <summary>
	/// Same lifecycle as UpdateLines, but each circle only needs a position and a faded colour.
	/// </summary>
	void UpdateCircles ()
	{
		int[] deleteIndexes = new int[0];
		
		for (int i = 0; i < trackingCircles.Length; i ++)
		{
			float alpha = Mathf.Lerp(0, 1, trackingCircles[i].existTime);
			Vector3 circLoc = WorldCam.WorldToViewportPoint(trackingCircles[i].location.position);
			Vector3 circLocWorld = camera.ViewportToWorldPoint(circLoc);

			circles[i].transform.position = circLocWorld;
			// Writing renderer.material gives each circle its own material instance, so alpha
			// changes do not leak to other circles.
			circles[i].renderer.material.color = new Color(trackingCircles[i].colour.r, trackingCircles[i].colour.g, trackingCircles[i].colour.b, trackingCircles[i].colour.a * alpha);
			
			if (trackingCircles[i].enabled)
			{
				trackingCircles[i].existTime += Time.deltaTime;
			}
			else
			{
				trackingCircles[i].existTime -= Time.deltaTime * 2f;
				if (trackingCircles[i].existTime < 0f)
				{
					int[] newIndexes = new int[deleteIndexes.Length + 1];
					for (int j = 0; j < newIndexes.Length; j++)
					{
						if (j == 0)
						{
							newIndexes[j] = i;
						}
						else
						{
							newIndexes[j] = deleteIndexes[j-1];
						}
					}
					deleteIndexes = newIndexes;
				}
			}
		}

		//manual delete any disabled  circles (can't do it in the loop as the array changes positions)
		HelperClasses.Circle[] disabled = new HelperClasses.Circle[deleteIndexes.Length];
		// References are copied out first because each DeleteCircle call shifts the array, which
		// would make the remaining stored indexes point at the wrong entries.
		for (int i = 0; i < deleteIndexes.Length; i++)
		{
			disabled[i] = trackingCircles[deleteIndexes[i]];
		}
		
		for (int i = 0; i < disabled.Length; i ++)
		{
			// DeleteCircle repeats this enabled check, so a circle that is enabled again is never
			// removed here.
			if (!disabled[i].enabled)
				DeleteCircle(disabled[i]);
			
		}
	}

	/// <summary>
	/// Enabled triangles keep ageing and are removed only after enabled becomes false and
	/// existTime, counting back down, passes below zero.
	/// </summary>
	void UpdateTriangles ()
	{
		int[] deleteIndexes = new int[0];
		
		for (int i = 0; i < trackingTris.Length; i ++)
		{
			//warning triangles slowly fade in and out, then slow rotate at a constant rate for a few seconds.
			//the faster the rotation the more 'attacks' have been recorded
			//after 4 seconds it spins super fast and fades out
			float alpha = 0f;
			// Alpha fades in over existTime 0–1, holds at 1 until 3, then fades to 0 by 4 (e.g.
			// existTime 3.5 gives 0.5).
			if (trackingTris[i].existTime > 3f)
				alpha = Mathf.Lerp(1,0,trackingTris[i].existTime - 3f);
			else if (trackingTris[i].existTime <= 3f && trackingTris[i].existTime > 1f)
				alpha = 1f;
			else if (trackingTris[i].existTime <= 1f)
				alpha = Mathf.Lerp(0,1,trackingTris[i].existTime);
				
			Vector3 triLoc = WorldCam.WorldToViewportPoint(trackingTris[i].location.position);
			Vector3 triLocWorld = camera.ViewportToWorldPoint(triLoc);

			tris[i].transform.position = triLocWorld;
			tris[i].renderer.material.color = new Color(trackingTris[i].colour.r, trackingTris[i].colour.g, trackingTris[i].colour.b, trackingTris[i].colour.a * alpha);
			
			float curRotSpeed = trackingTris[i].rotSpeed;
			float newScale = 1f;
			
			// The multiplier traces Lerp(20,2,sin(πt/4)): 20 at t=0, 2 at t=2 and back to 20 at
			// t=4, so the spin starts fast, slows mid-life and speeds up again.
			curRotSpeed *= Mathf.Lerp(20f,2f,Mathf.Sin(Mathf.PI * (trackingTris[i].existTime / 4f)));
			
			// Scale shrinks from 20 to 3 over the first second (sin(π·t/2) goes 0→1), holds at 3,
			// then grows back to 20 by existTime 4.
			if (trackingTris[i].existTime > 3f)
				newScale = Mathf.Lerp(3f,20f,Mathf.Sin(Mathf.PI * ((trackingTris[i].existTime - 3f) / 2f)));
			else if (trackingTris[i].existTime <= 3f && trackingTris[i].existTime > 1f)
				newScale = 3f;
			else if (trackingTris[i].existTime <= 1f)
				newScale = Mathf.Lerp(20f,3f,Mathf.Sin(Mathf.PI*(trackingTris[i].existTime/ 2f)));
			
			
			
			// Rotates about the view axis by rotSpeed times the multiplier, in degrees per second.
			tris[i].transform.Rotate(0,0,Time.deltaTime*curRotSpeed);
			tris[i].transform.localScale = new Vector3(newScale,newScale,newScale);
				
			
			
			if (trackingTris[i].enabled)
			{
				trackingTris[i].existTime += Time.deltaTime;
			}
			else
			{
				// Triangles count down at the normal rate, not twice as fast as lines, circles and
				// boxes.
				trackingTris[i].existTime -= Time.deltaTime;
				if (trackingTris[i].existTime < 0f)
				{
					int[] newIndexes = new int[deleteIndexes.Length + 1];
					for (int j = 0; j < newIndexes.Length; j++)
					{
						if (j == 0)
						{
							newIndexes[j] = i;
						}
						else
						{
							newIndexes[j] = deleteIndexes[j-1];
						}
					}
					deleteIndexes = newIndexes;
				}
			}
		}

		//manual delete any disabled  triangles (can't do it in the loop as the array changes positions)
		HelperClasses.Triangle[] disabled = new HelperClasses.Triangle[deleteIndexes.Length];
		// References are collected before any DeleteTri call shifts the arrays, as in
		// UpdateCircles.
		for (int i = 0; i < deleteIndexes.Length; i++)
		{
			disabled[i] = trackingTris[deleteIndexes[i]];
		}
		
		for (int i = 0; i < disabled.Length; i ++)
		{
			// Only triangles still disabled at this point are deleted.
			if (!disabled[i].enabled)
				DeleteTri(disabled[i]);
			
		}
	}

	/// <summary>
	/// Works out one box's connector lines and anchor points from box.rotation, an animation phase
	/// from 0 to 120. Around 0 the box is folded down to its icon; at 60 the panel is fully open.
	/// The rotatingUp flag drives the phase toward 60; rotatingDown drives it on to 120, then wraps
	/// it to 0.
	/// </summary>
	void UpdateBox (InfoBox box, float defaultAngle, float line1MaxLength, float line2MaxLength)
	{
			// Over existTime 0–0.2 s the first line grows, and over 0.2–0.4 s alpha moves the icon
			// along the second line; e.g. existTime 0.3 gives lineLength 1 and alpha 0.5.
			float lineLength = Mathf.Lerp(0,1,(box.existTime * 5));
			float alpha = Mathf.Lerp(0,1,((box.existTime * 5)-1));
		
		
			if (box.rotatingUp)
			{
				// Opening runs at 30 per second, so going from 0 to 60 takes 2 s; the phase is
				// clamped at exactly 60.
				box.rotation += Time.deltaTime * 30f;
				if (box.rotation >= 60f)
				{
					box.rotatingUp = false;
					box.rotation = 60f;
				}
			}
			if (box.rotatingDown)
			{
				// Closing runs at 60 per second, so 60→120 takes 1 s; it then wraps to 0, the
				// folded rest pose.
				box.rotation += Time.deltaTime * 60f;
				if (box.rotation >= 120f)
				{
					box.rotatingDown = false;
					box.rotation = 0f;
				}
			}
			Vector3 loc = WorldCam.WorldToViewportPoint(box.location.position);
			Vector3 locWorld = camera.ViewportToWorldPoint(loc);

			Vector3 line1End = Vector3.zero;
			Vector3 line2End = Vector3.zero;

		// Lerp clamps, so the angle stays at defaultAngle up to phase 5, reaches 405 (45° plus a
		// full turn) at 30 and sweeps between, e.g. defaultAngle 320 at phase 17.5 gives 362.5.
		float newAngle = Mathf.Lerp(defaultAngle, 405f, (box.rotation - 5f) / 25f);

		// In the resting band the second line points left, stretching from half to full
		// line2MaxLength; the z offset of 2 pushes its end further from the camera.
		if (box.rotation >= 0f && box.rotation < 5f)
		{
			float diff = Mathf.Lerp(-0.5f, -1f, box.rotation / 5f) * line2MaxLength;
			newAngle = defaultAngle;
			// Sin gives x and cos gives y, so angles run clockwise from straight up; e.g. 320°
			// with length 1.4 puts line1End about (-0.90, 1.07) from the anchor.
			line1End = locWorld + new Vector3(Mathf.Sin(Mathf.Deg2Rad * newAngle) * line1MaxLength, Mathf.Cos(Mathf.Deg2Rad * newAngle) * line1MaxLength, 0);
			line2End = line1End + new Vector3(diff, 0, 2);
		}
		else if (box.rotation >= 5f && box.rotation < 20f)
		{
			float diff = -1f * line2MaxLength;
			line1End = locWorld + new Vector3(Mathf.Sin(Mathf.Deg2Rad * newAngle) * line1MaxLength, Mathf.Cos(Mathf.Deg2Rad * newAngle) * line1MaxLength, 0);
			line2End = line1End + new Vector3(diff, 0, 2);
		}
		else if (box.rotation >= 20f && box.rotation <= 30f)//go to +1x
		{
			// Between phases 20 and 30 the second line swings from full left to full right, e.g.
			// phase 25 gives diff 0.
			float diff = Mathf.Lerp(-1f, 1f, (box.rotation - 20f) / 10f) * line2MaxLength;
			line1End = locWorld + new Vector3(Mathf.Sin(Mathf.Deg2Rad * newAngle) * line1MaxLength, Mathf.Cos(Mathf.Deg2Rad * newAngle) * line1MaxLength, 0);
			line2End = line1End + new Vector3(diff, 0, 2);
		}
		else if (box.rotation > 30f && box.rotation <= 60f)
		{
			// Here (rotation - 20)/10 is past 1, so Lerp clamps diff to +line2MaxLength, and the
			// first line is fixed at 405°, i.e. up and to the right.
			float diff = Mathf.Lerp(-1f, 1f, (box.rotation - 20f) / 10f) * line2MaxLength;
			line1End = locWorld + new Vector3(Mathf.Sin(Mathf.Deg2Rad * 405f) * line1MaxLength, Mathf.Cos(Mathf.Deg2Rad * 405f) * line1MaxLength, 0);
			line2End = line1End + new Vector3(diff, 0, 2);
		}

		//ICONS:		
		else if (box.rotation > 60f && box.rotation <= 90f)//iterate around
		{
			// Once past 60 the panel is closing and the second line shrinks from right-pointing to
			// zero length by phase 90.
			float diff = Mathf.Lerp(1f, 0f, (box.rotation - 60f) / 30f) * line2MaxLength;
			// The angle moves from 405 toward defaultAngle + 360 over phases 60–120, arriving
			// where phase 0 points, so the wrap to 0 does not jump.
			newAngle = Mathf.Lerp(405f, defaultAngle + 360f, ((box.rotation - 60f) / 60f));
			line1End = locWorld + new Vector3(Mathf.Sin(Mathf.Deg2Rad * newAngle) * line1MaxLength, Mathf.Cos(Mathf.Deg2Rad * newAngle) * line1MaxLength, 0);
			line2End = line1End + new Vector3(diff, 0, 2);
		}
		else if (box.rotation > 90f && box.rotation <= 110f)//end things out
		{
			// From 90 to 110 the second line grows back out to the left.
			float diff = Mathf.Lerp(0f, -1f, (box.rotation - 90f) / 20f) * line2MaxLength;
			newAngle = Mathf.Lerp(405f, defaultAngle + 360f, ((box.rotation - 60f) / 60f));
			line1End = locWorld + new Vector3(Mathf.Sin(Mathf.Deg2Rad * newAngle) * line1MaxLength, Mathf.Cos(Mathf.Deg2Rad * newAngle) * line1MaxLength, 0);
			line2End = line1End + new Vector3(diff, 0, 2);
		}
		else if (box.rotation > 110f && box.rotation <= 120f)//end things out, slowly decelerate
		{
			// Ends at -0.5 × line2MaxLength, the value phase 0 starts from, so the line does not
			// jump when the phase wraps.
			float diff = Mathf.Lerp(-1f, -0.5f, (box.rotation - 110f) / 10f) * line2MaxLength;
			newAngle = Mathf.Lerp(405f, defaultAngle + 360f, ((box.rotation - 60f) / 60f));
			line1End = locWorld + new Vector3(Mathf.Sin(Mathf.Deg2Rad * newAngle) * line1MaxLength, Mathf.Cos(Mathf.Deg2Rad * newAngle) * line1MaxLength, 0);
			line2End = line1End + new Vector3(diff, 0, 2);
		}

		//INFOBOX
		box.topCorner = line1End;
		//add the smooth start to the first line
		Vector3 newLine1End = ((line1End - locWorld)/((line1End - locWorld).magnitude))*0.4f+locWorld;
		
		
		// The icon position slides from the elbow to the end of the second line as alpha rises, so
		// the icon rides out along it.
		Vector3 newLocationVector = Vector3.Lerp(line1End, line2End, alpha);
		box.iconPlace = newLocationVector;
		// The first line starts 0.4 units out from the anchor and extends to its full end as
		// lineLength rises.
		Vector3 newLine1Vector = Vector3.Lerp(newLine1End,line1End, lineLength);

		// Connector lines are only positioned when both exist.
		if (box.lines[0] != null && box.lines[1] != null)
		{
			box.lines[0].GetComponent<LineRenderer>().SetPosition(0, newLine1End);
			box.lines[0].GetComponent<LineRenderer>().SetPosition(1, newLine1Vector);
			// Connector colours are not scaled by alpha; only their length and the icon position
			// animate in.
			box.lines[0].GetComponent<LineRenderer>().SetColors(box.lineColour, box.lineColour);
			
			box.lines[1].GetComponent<LineRenderer>().SetPosition(0, line1End);
			box.lines[1].GetComponent<LineRenderer>().SetPosition(1, newLocationVector);
			box.lines[1].GetComponent<LineRenderer>().SetColors(box.lineColour, box.lineColour);
		}
	}

	/// <summary>
	/// Each InfoType gets its own resting angle and line lengths; e.g. BUILDMENU folds out at 270°
	/// (pointing left), 1 unit out and 1 across.
	/// </summary>
	void UpdateBoxes ()
	{
		int[] deleteIndexes = new int[0];
		
		for (int i = 0; i < boxes.Length; i ++)
		{
			// A type missing from this switch gets no geometry update but still ages and can
			// expire.
			switch (boxes[i].GetInfoType())
			{
			case InfoType.STAR:
				UpdateBox(boxes[i], 320f, 1.4f, 2f);
				break;
			case InfoType.BUILDMENU:
				UpdateBox(boxes[i], 270f, 1.0f, 1f);
				break;
			case InfoType.RESMENU:
				UpdateBox(boxes[i], 220f, 1f, 1f);
				break;
			case InfoType.MILMENU:
				UpdateBox(boxes[i], 320f, 1f, 1f);
				break;
			case InfoType.FLEETMENU:
				UpdateBox(boxes[i], 220f, 1.4f, 2f);
				break;
			case InfoType.FIGHTMENU:
				UpdateBox(boxes[i], 270f, 1.4f, 2f);
				break;
			}

			// Enabled boxes keep ageing; disabled ones count down twice as fast, so
			// RemoveInfoBox's existTime 1 reaches zero in 0.5 s.
			if (boxes[i].enabled)
			{
				boxes[i].existTime += Time.deltaTime;
				
			}
			else
			{
				boxes[i].existTime -= Time.deltaTime * 2f;
				if (boxes[i].existTime < 0f)
				{
					int[] newIndexes = new int[deleteIndexes.Length + 1];
					for (int j = 0; j < newIndexes.Length; j++)
					{
						if (j == 0)
						{
							newIndexes[j] = i;
						}
						else
						{
							newIndexes[j] = deleteIndexes[j-1];
						}
					}
					deleteIndexes = newIndexes;
				}
			}
		}

		//manual delete any disabled  boxes (can't do it in the loop as the array changes positions)
		HelperClasses.InfoBox[] disabled = new HelperClasses.InfoBox[deleteIndexes.Length];
		// References are copied out before deletion because DeleteInfoBox compacts boxes.
		for (int i = 0; i < deleteIndexes.Length; i++)
		{
			disabled[i] = boxes[deleteIndexes[i]];
		}
		
		for (int i = 0; i < disabled.Length; i ++)
		{
			// Unlike circles and triangles, no enabled re-check is made before deleting.
			DeleteInfoBox(disabled[i]);
		}
	}

	/// <summary>
	/// A box equal to one already held is ignored outright, even if the held one is fading out.
	/// Otherwise two connector lines are instantiated under this object and the box is placed at
	/// index 0.
	/// </summary>
	public void AddInfoBox(InfoBox info)
	{
		for (int i = 0; i < boxes.Length; i++)
		{
			if (boxes[i].isEqual(info))
			{
				return;
			}
		}

		InfoBox[] newArray = new InfoBox[boxes.Length + 1];
		for (int i = 0; i < newArray.Length; i ++)
		{

			if (i == 0)
			{
				// Resetting existTime restarts the grow-in timings used by UpdateBox and
				// SetDimensions.
				info.existTime = 0f;
				info.lines = new GameObject[2];
				info.lines[0] = (GameObject)Object.Instantiate(Line, Vector3.zero, Quaternion.identity);
				info.lines[0].transform.parent = transform;

				info.lines[1] = (GameObject)Object.Instantiate(Line, Vector3.zero, Quaternion.identity);
				info.lines[1].transform.parent = transform;
				newArray[i] = info;
			}
			else
			{
				newArray[i] = boxes[i-1];
			}
		}
		boxes = newArray;

	}

	/// <summary>
	/// An equal existing line is replaced in place and keeps its GameObject. A new line is placed
	/// at index 0 with a fresh instance at index 0 of lines, keeping both arrays aligned.
	/// </summary>
	public void AddLine(HelperClasses.Line newLine)
	{
		for (int i = 0; i < TrackingLines.Length; i++)
		{
			if (TrackingLines[i].isEqual(newLine))
			{
				TrackingLines[i] = newLine;
				newLine.existTime = 1f;
				return;
			}
		}

		HelperClasses.Line[] newArray = new HelperClasses.Line[TrackingLines.Length + 1];
		GameObject[] newLines = new GameObject[lines.Length + 1];
		for (int i = 0; i < newArray.Length; i ++)
		{
			if (i == 0)
			{
				newLines[0] = (GameObject)Object.Instantiate(Line, Vector3.zero, Quaternion.identity);
				newLines[0].transform.parent = transform;
				newArray[i] = newLine;
				
			}
			else
			{
				newLines[i] = lines[i-1];
				newArray[i] = TrackingLines[i-1];
			}
		}
		TrackingLines = newArray;
		lines = newLines;
		
	}

	/// <summary>
	/// Only marks matches as disabled with existTime 1; UpdateLines fades them over 0.5 s and then
	/// calls DeleteLine. Every equal entry is affected.
	/// </summary>
	public void RemoveLine(HelperClasses.Line removedLine)
	{
		for (int i = 0; i < TrackingLines.Length; i ++)
		{
			if (TrackingLines[i].isEqual(removedLine))
			{
				TrackingLines[i].enabled = false;
				TrackingLines[i].existTime = 1f;
			}
		}
	}

	/// <summary>
	/// Works in two passes. The first copies non-matching entries forward into arrays of the same
	/// length, destroying each matched GameObject. The second trims off the trailing empty slots.
	/// E.g. [A,B,C] with B removed becomes [A,C,null] with removed 1, then [A,C].
	/// </summary>
	public void DeleteLine(HelperClasses.Line removedLine)
	{
		HelperClasses.Line[] newArray = new HelperClasses.Line[TrackingLines.Length];
		GameObject[] newLines = new GameObject[lines.Length];
		
		int removed = 0;
		for (int i = 0; i < TrackingLines.Length; i++)
		{
		if (TrackingLines[i].isEqual(removedLine))
			{
				removed++;
				Destroy(lines[i]);
			}
			else
			{
				newLines[i-removed] = lines[i];
				newArray[i-removed] = TrackingLines[i];
			}
		}
		lines = newLines;
		TrackingLines = newArray;
		
		newArray = new HelperClasses.Line[TrackingLines.Length - removed];
		newLines = new GameObject[lines.Length - removed];
		for (int i = 0; i < newArray.Length; i++)
		{
			
			newArray[i] = TrackingLines[i];
			newLines[i] = lines[i];
			
		}
		lines = newLines;
		TrackingLines = newArray;
	}

	/// <summary>
	/// Reuses a slot only when the equal circle there is already disabled, replacing its data while
	/// keeping its GameObject. If the equal circle is still enabled, nothing matches and a second
	/// entry is placed at index 0.
	/// </summary>
	public void AddCircle(HelperClasses.Circle NewLoc)
	{	
		for (int i = 0; i < trackingCircles.Length; i ++)
		{
			if (trackingCircles[i].isEqual(NewLoc) && !trackingCircles[i].enabled)
			{
				trackingCircles[i] = NewLoc;
				return;
			}
		}
		
		HelperClasses.Circle[] newArray = new HelperClasses.Circle[trackingCircles.Length + 1];
		GameObject[] newCircles = new GameObject[circles.Length + 1];
		for (int i = 0; i < newArray.Length; i ++)
		{
			if (i == 0)
			{
				newCircles[i] = (GameObject)Object.Instantiate(Circle, Vector3.zero, Quaternion.identity);
				newCircles[i].transform.parent = transform;
				newArray[i] = NewLoc;
			}
			else
			{
				newCircles[i] = circles[i-1];
				newArray[i] = trackingCircles[i-1];
			}
		}
		trackingCircles = newArray;
		circles = newCircles;
	}

	/// <summary>
	/// Starts the fade-out: UpdateCircles counts existTime from 1 down at double speed and deletes
	/// the circle once it passes below zero.
	/// </summary>
	public void RemoveCircle(HelperClasses.Circle removedCircle)
	{
		for (int i = 0; i < trackingCircles.Length; i ++)
		{
			if (trackingCircles[i].isEqual(removedCircle))
			{
				trackingCircles[i].enabled = false;
				trackingCircles[i].existTime = 1f;
			}
		}
	}

	/// <summary>
	/// A still-enabled argument is rejected. Otherwise every entry equal to it is dropped and its
	/// object destroyed, using the same two-pass compaction as DeleteLine.
	/// </summary>
	public void DeleteCircle(HelperClasses.Circle removedCircle)
	{
		if (removedCircle.enabled)
				return;

		HelperClasses.Circle[] newArray = new HelperClasses.Circle[trackingCircles.Length];
		GameObject[] newCircles = new GameObject[circles.Length];
		
		int removed = 0;
		for (int i = 0; i < trackingCircles.Length; i++)
		{
		if (trackingCircles[i].isEqual(removedCircle))
			{
				removed++;
				Destroy(circles[i]);
			}
			else
			{
				newCircles[i-removed] = circles[i];
				newArray[i-removed] = trackingCircles[i];
			}
		}
		circles = newCircles;
		trackingCircles = newArray;
		
		newArray = new HelperClasses.Circle[trackingCircles.Length - removed];
		newCircles = new GameObject[circles.Length - removed];
		for (int i = 0; i < newArray.Length; i++)
		{
			
			newArray[i] = trackingCircles[i];
			newCircles[i] = circles[i];
			
		}
		circles = newCircles;
		trackingCircles = newArray;
	}

	public void AddWarningTriangle(HelperClasses.Triangle NewLoc)
	{	
		//this will only be called if there is no equal triangle, no reason to check that again
		
		HelperClasses.Triangle[] newArray = new HelperClasses.Triangle[trackingTris.Length + 1];
		GameObject[] newWarning = new GameObject[tris.Length + 1];
		// Places the new triangle and a fresh triangle instance at index 0 of both arrays,
		// shifting existing entries up by one.
		for (int i = 0; i < newArray.Length; i ++)
		{
			if (i == 0)
			{
				newWarning[i] = (GameObject)Object.Instantiate(triangle, Vector3.zero, Quaternion.identity);
				newWarning[i].transform.parent = transform;
				newArray[i] = NewLoc;
			}
			else
			{
				newWarning[i] = tris[i-1];
				newArray[i] = trackingTris[i-1];
			}
		}
		trackingTris = newArray;
		tris = newWarning;
	}

	/// <summary>
	/// Drops every entry equal to removedTri and destroys its objects, using the same two-pass
	/// compaction as DeleteLine.
	/// </summary>
	public void DeleteTri(HelperClasses.Triangle removedTri)
	{
		HelperClasses.Triangle[] newArray = new HelperClasses.Triangle[trackingTris.Length];
		GameObject[] newTris = new GameObject[tris.Length];
		
		int removed = 0;
		for (int i = 0; i < trackingTris.Length; i++)
		{
			if (trackingTris[i].isEqual(removedTri))
			{
				removed++;
				Destroy(tris[i]);
			}
			else
			{
				newTris[i-removed] = tris[i];
				newArray[i-removed] = trackingTris[i];
			}
		}
		tris = newTris;
		trackingTris = newArray;
		
		newArray = new HelperClasses.Triangle[trackingTris.Length - removed];
		newTris = new GameObject[tris.Length - removed];
		for (int i = 0; i < newArray.Length; i++)
		{
			
			newArray[i] = trackingTris[i];
			newTris[i] = tris[i];
				
		}
		tris = newTris;
		trackingTris = newArray;
	}

	/// <summary>
	/// Marks matching boxes disabled with existTime 1; UpdateBoxes fades them out and deletes them.
	/// </summary>
	public void RemoveInfoBox(InfoBox removedBox)
	{
		for (int i = 0; i < boxes.Length; i ++)
		{
			if (boxes[i].isEqual(removedBox))
			{
				boxes[i].enabled = false;
				boxes[i].existTime = 1f;
			}
		}
	}

	/// <summary>
	/// Both connector objects are destroyed only when both still exist; the box entries are then
	/// compacted as in DeleteLine.
	/// </summary>
	public void DeleteInfoBox(InfoBox removedBox)
	{
		InfoBox[] newArray = new InfoBox[boxes.Length];
		
		int removed = 0;
		for (int i = 0; i < boxes.Length; i++)
		{
			if (boxes[i].isEqual(removedBox))
			{
				removed++;
				if (boxes[i].lines[0] != null && boxes[i].lines[1] != null)
				{
					Destroy(boxes[i].lines[0]);
					Destroy(boxes[i].lines[1]);
				}
				
			}
			else
			{
				newArray[i-removed] = boxes[i];
			}
		}
		boxes = newArray;
		
		newArray = new InfoBox[boxes.Length - removed];
		for (int i = 0; i < newArray.Length; i++)
		{
			
			newArray[i] = boxes[i];
				
		}
		boxes = newArray;
	}

	/// <summary>
	/// Clicking the icon calls RotDown on every box and then RotUp on this one. The panel shows the
	/// star's text lines, plus biomass and income rows when the local player owns it.
	/// </summary>
	void DrawStarBox(InfoBox box)
	{
		//we need to draw based off the line param calculations
		Vector3 viewPort = this.camera.WorldToScreenPoint(box.topCorner);
		// WorldToScreenPoint measures y from the bottom while GUI measures from the top, hence the
		// Screen.height - y conversions below.
		Vector3 viewPortIcon = this.camera.WorldToScreenPoint(box.iconPlace);

		

		//custom code for the star box here
		BoxDimensions dim = SetDimensions(box, 330f, box.info.textLines.Length * 30);
		// Panel height is 30 px per text line, matching the row spacing of the labels below.
		float currentHeight = dim.currentHeight, currentWidth = dim.currentWidth, currentAlpha = dim.currentAlpha;
		float iconWidth = dim.iconWidth, iconAlpha = dim.iconAlpha;


		GUI.contentColor = new Color(1f,1f,1f, iconAlpha);
		// The icon's right edge sits on iconPlace and it is centred vertically on it (30 px tall,
		// offset 15), so it shrinks toward the line as iconWidth falls.
		Rect myRect = new Rect(viewPortIcon.x - iconWidth, Screen.height - viewPortIcon.y - 15, iconWidth, 30);
		if (GUI.Button(myRect, new GUIContent(textures.batteryTex, "THING")))
		{
			for (int i = 0; i < boxes.Length; i ++)
			{
				boxes[i].RotDown();
			}
			box.RotUp();
		}

		// Stored every GUI pass under a single key, so with several star boxes the last one drawn
		// wins.
		HelperClasses.UI.registeredRects["StarButton"] = myRect;


		// The group's top-left corner is topCorner, the end of the first connector line; the extra
		// 10 px of height keeps content from clipping at the bottom edge.
		GUI.BeginGroup(new Rect(viewPort.x, Screen.height - viewPort.y, currentWidth, currentHeight + 10));
		GUI.contentColor = new Color(1f, 1f , 1f, currentAlpha);
		GUI.Box(new Rect(0,0,currentWidth, currentHeight), string.Empty);

		for (int i = 0; i < box.info.textLines.Length; i ++)
		{
			GUI.Label(new Rect(10,(30 * i) + 10,330,30),box.info.textLines[i]);
		}

		if (box.info.owner.GetOwner() == localPlayer)
		{
			GUI.Label (new Rect (15, 70, 30, 30), textures.batteryTex);
			GUI.Label (new Rect (50, 70, 330, 30), box.info.BiomassLine (), GUI.skin.customStyles [3]);
			
			GUI.Label (new Rect (15, 100, 30, 30), textures.growthTex);
			GUI.Label (new Rect (50, 100, 300, 30), box.info.IncomeLine (), GUI.skin.customStyles [3]);

		}




		// Content colour is global GUI state, so it is reset before the next box draws.
		GUI.contentColor = new Color(1f,1f,1f,1f);

		GUI.EndGroup();
	}

	/// <summary>
	/// Turns existTime and rotation into panel sizes. Existing time scales width over 0.2–0.4 s,
	/// height over 0.4–0.8 s and alpha over 0.8–1.2 s; e.g. existTime 0.6 gives full width, half
	/// height and no alpha. The rotation phase then unfolds icon → width → height → alpha as it
	/// rises to 60, and reverses those steps from 60 to 120.
	/// </summary>
	HelperClasses.BoxDimensions SetDimensions(InfoBox box, float maxWidth, float maxHeight)
	{

		float heightLerp = Mathf.Lerp(0,1,box.existTime*2.5f-1);
		float widthLerp = Mathf.Lerp(0,1,box.existTime*5f-1);
		float alphaLerp = Mathf.Lerp(0,1,box.existTime*2.5f-2);

		float currentHeight = 0f, currentWidth = 0f, currentAlpha = 0f, iconWidth = 0f, iconAlpha = 0f;
		
		
		//here we control growth, so the box can grow depending on rotation speed	
		if (box.rotation >= 0f && box.rotation < 20f)
		{
			
			//we harness the box.existTime mechaism to make the text grow in width as well.
			//we make the content widths adjust too
				iconWidth = Mathf.Lerp(30f * widthLerp, 0, box.rotation / 20f);
				// As the phase goes 0→20 the icon narrows from 30 px to 0 and fades out, handing
				// over to the panel.
				iconAlpha = Mathf.Lerp(alphaLerp, 0f, box.rotation / 20f);
		}
		else if (box.rotation >= 20f && box.rotation < 30f)
		{
			
			
				currentWidth = Mathf.Lerp(0, maxWidth * widthLerp, (box.rotation - 20f) / 20f);

		}
		else if (box.rotation >= 30f && box.rotation < 40f)
		{
			
	
				
				
				// Both width bands share one formula, so width grows linearly from 0 at phase 20
				// to full at 40, e.g. half width at 30.
				currentWidth = Mathf.Lerp(0, maxWidth * widthLerp, (box.rotation - 20f) / 20f);

		}
		else if (box.rotation >= 40f && box.rotation < 50)
		{
			currentWidth = maxWidth * widthLerp;
			currentHeight = Mathf.Lerp(0, maxHeight * heightLerp, (box.rotation - 40f) / 10f);
		}
		else if (box.rotation >= 50f && box.rotation <= 60f)
		{
			currentWidth = maxWidth * widthLerp;
			currentHeight = maxHeight * heightLerp;
			// Phase exactly 60, where opening clamps, lands in this band and gives full alpha.
			currentAlpha = Mathf.Lerp(0, 1 * alphaLerp, (box.rotation - 50f) / 10f);
		}
		//ICON BAR
		else if (box.rotation > 60f && box.rotation <= 70f)//iterate around
		{
			currentWidth = maxWidth * widthLerp;
			currentHeight = maxHeight * heightLerp;
			currentAlpha = Mathf.Lerp(1 * alphaLerp, 0, (box.rotation - 60f) / 10f);

		}
		else if (box.rotation > 70f && box.rotation <= 80f)//end things out
		{
			currentWidth = maxWidth * widthLerp;
			currentHeight = Mathf.Lerp(maxHeight * heightLerp, 0, (box.rotation - 70f) / 10f);

		}
		else if (box.rotation > 80f && box.rotation <= 90f)//end things out, slowly decelerate
		{
			currentWidth = Mathf.Lerp(maxWidth * widthLerp, 0, (box.rotation - 80f) / 10f);

		}
		else if (box.rotation > 90f && box.rotation <= 120f)//end things out, slowly decelerate
		{
			// The icon grows back over phases 90–120 and is full width when the phase wraps to 0.
			iconWidth = Mathf.Lerp(0, 30f * widthLerp, (box.rotation - 90f) / 30f);
			iconAlpha = Mathf.Lerp(0, alphaLerp, (box.rotation - 90f) / 30f);
		}

		return new HelperClasses.BoxDimensions(){currentWidth = currentWidth, currentAlpha = currentAlpha, currentHeight = currentHeight,
			iconWidth = iconWidth, iconAlpha = iconAlpha};
	}

	/// <summary>
	/// Shows the owner's production queue: a large button for the current build and a scrollable
	/// row of grouped pending entries. It also has one build button per building type, each greyed
	/// out when CanBuild refuses it.
	/// </summary>
	void DrawBuildBox(InfoBox box)
	{
		//we need to draw based off the line param calculations
		Vector3 viewPort = this.camera.WorldToScreenPoint(box.topCorner);
		Vector3 viewPortIcon = this.camera.WorldToScreenPoint(box.iconPlace);

		BoxDimensions dim = SetDimensions(box, 250f, 170f);
		float currentHeight = dim.currentHeight, currentWidth = dim.currentWidth, currentAlpha = dim.currentAlpha;
		float iconWidth = dim.iconWidth, iconAlpha = dim.iconAlpha;



		GUI.contentColor = new Color(1f,1f,1f, iconAlpha);
		if (GUI.Button(new Rect(viewPortIcon.x - iconWidth, Screen.height - viewPortIcon.y - 15, iconWidth, 30), textures.buildIcon))
		{
			for (int i = 0; i < boxes.Length; i ++)
			{
				boxes[i].RotDown();
			}
			box.RotUp();
		}

		GUI.BeginGroup(new Rect(viewPort.x, Screen.height - viewPort.y, currentWidth + 50, currentHeight + 100));
		GUI.contentColor = new Color(1f, 1f , 1f, currentAlpha);
		GUI.Box(new Rect(0, 0, currentWidth, currentHeight), string.Empty);
		
		// Entry 0 is drawn as the current build, tinted grey by GetBuildProportion, with
		// GetTimeRemaining shown over it.
		QueuedBuilding[] pQ = box.info.owner.GetProductionQueue();
		if (pQ.Length == 0)
			GUI.Label(new Rect(20,20, 100, 100), "Nothing Building", GUI.skin.customStyles[1]);

		int count = 0;
		int type = 0;
		// Runs of equal building types collapse into one button. A button is drawn when the type
		// changes, for the previous run, cancelling at that run's last index. E.g. [X,H,H,B] gives
		// a row X, H with an "x2" label, B; cancelling the H button passes index 2.
		for (int i = 0; i < pQ.Length; i ++)
		{
			if (i == 0)
			{
				GUI.contentColor = new Color (pQ [i].GetBuildProportion (),pQ [i].GetBuildProportion (),pQ [i].GetBuildProportion (), currentAlpha);
				if(GUI.Button(new Rect(20, 20, 60, 60), new GUIContent(BuildingTypeToTexture(pQ[i].GetBuildingType()), "Cancel Current Build")))
				{
					AudioSource.PlayClipAtPoint(sounds.buttonPress, Vector3.zero);
					engine.CancelCurrent(box.info.owner.GetIndex());
				}
				GUI.contentColor = new Color(1f, 1f , 1f, currentAlpha);
				GUI.Label(new Rect(40, 40, 40, 40), pQ[i].GetTimeRemaining().ToString());

			}
			else
			{
				if (pQ[i].GetBuildingType() == pQ[i-1].GetBuildingType())
				{
					type ++;
				}
				else
				{
					// The row scrolls by subtracting buildQueueScrollValue from each button's x
					// position.
					if(GUI.Button(new Rect( 20 + count*40 - box.buildQueueScrollValue, 120, 30, 30), new GUIContent(BuildingTypeToTexture(pQ[i-1].GetBuildingType()), "Cancel in Build Order")))
					{
						AudioSource.PlayClipAtPoint(sounds.buttonPress, Vector3.zero);
						engine.CancelAtIndex(box.info.owner.GetIndex(), i-1);
					}
					if (type > 1)
					{
						GUI.contentColor = Color.red;
						GUI.Label (new Rect( 20 + count*40 - box.buildQueueScrollValue, 120, 30, 30),"x" + type, GUI.skin.customStyles[4]);
						GUI.contentColor = new Color(1f, 1f , 1f, currentAlpha);
					}
					count ++;
					type = 1;
				}
				
				// The last entry has no later type change to trigger its button, so its run is
				// drawn here.
				if (i ==  pQ.Length - 1)
				{
					if(GUI.Button( new Rect(20 + count*40 - box.buildQueueScrollValue, 120, 30, 30), new GUIContent(BuildingTypeToTexture(pQ[i].GetBuildingType()), "Cancel in Build Order")))
					{
						AudioSource.PlayClipAtPoint(sounds.buttonPress, Vector3.zero);
						engine.CancelAtIndex(box.info.owner.GetIndex(), i);
					}
					if (type > 1)
					{
						GUI.contentColor = Color.red;
						GUI.Label (new Rect( 20 + count*40 - box.buildQueueScrollValue, 120, 30, 30),"x" + type, GUI.skin.customStyles[4]);
						GUI.contentColor = new Color(1f, 1f , 1f, currentAlpha);
					}
				}

			}
		}

		//draw a scrollbar under the build order will go off screen
		box.buildQueueScrollValue = GUI.HorizontalScrollbar(new Rect(20, 160, currentWidth, 30), box.buildQueueScrollValue, 10f, 0.0f, Mathf.Max(count*40 - currentWidth,0));

		// Drawn inside the group at the top-left, over the panel's other contents.
		if (box.info.underAttack)
		{
			GUI.contentColor = Color.red;
			GUI.Label(new Rect(0, 10, 120, 80),"UNDER ATTACK!", GUI.skin.customStyles[2]);
			GUI.contentColor = Color.white;
		}

		// GUI.enabled greys out each button whose CanBuild is false; it is set back to true after
		// the last one so later controls and other boxes stay usable.
		GUI.enabled = box.info.owner.CanBuild(BuildingType.BATTERY);
		if (GUI.Button(new Rect(120, 20, 30, 30),  new GUIContent(textures.batteryTex, "Increases maximum Biomass")))
		{
			AudioSource.PlayClipAtPoint(sounds.buttonPress, Vector3.zero);
			engine.AddToPlanetProduction(box.info.owner.GetIndex(), BuildingType.BATTERY);
		}
		
		GUI.enabled = box.info.owner.CanBuild(BuildingType.GROWTH);
		if (GUI.Button(new Rect(180, 20, 30, 30),  new GUIContent(textures.growthTex, "Increases Biomass income")))
		{
			AudioSource.PlayClipAtPoint(sounds.buttonPress, Vector3.zero);
			engine.AddToPlanetProduction(box.info.owner.GetIndex(), BuildingType.GROWTH);
		}

		GUI.enabled = box.info.owner.CanBuild(BuildingType.HIVE);
		if (GUI.Button(new Rect(120, 80, 30, 30),  new GUIContent(textures.hiveIcon, "Protects planet, can be converted to a fleet")))
		{
			AudioSource.PlayClipAtPoint(sounds.buttonPress, Vector3.zero);
			engine.AddToPlanetProduction(box.info.owner.GetIndex(), BuildingType.HIVE);
		}
		
		GUI.enabled = box.info.owner.CanBuild(BuildingType.SPIRE);
		if (GUI.Button(new Rect(180, 80, 30, 30), new GUIContent(textures.spireIcon, "Protects: Stronger than hive but cannot be converted to a fleet")))
		{
			AudioSource.PlayClipAtPoint(sounds.buttonPress, Vector3.zero);
			engine.AddToPlanetProduction(box.info.owner.GetIndex(), BuildingType.SPIRE);
		}
		
		GUI.enabled = box.info.owner.CanBuild(BuildingType.TERRAFORMER);
		if (GUI.Button(new Rect(140, 40, 50, 50),  new GUIContent(textures.terraformIcon, "Increases planet classification")))
		{
			AudioSource.PlayClipAtPoint(sounds.buttonPress, Vector3.zero);
			engine.AddToPlanetProduction(box.info.owner.GetIndex(), BuildingType.TERRAFORMER);
		}

		GUI.enabled = true;

		//tooltip
		GUI.contentColor = new Color(1f, 1f , 1f, currentAlpha);
		// GUI.tooltip holds the tooltip text of the control under the mouse, taken from the second
		// GUIContent argument.
		GUI.Label (new Rect (20, 160, 270, 50), GUI.tooltip, GUI.skin.customStyles [0]);

		
		GUI.EndGroup();

	}

	/// <summary>
	/// A read-only summary of biomass capacity, storage, income and upkeep, with per-building
	/// counts and upkeep tooltips.
	/// </summary>
	void DrawResBox(InfoBox box)
	{
		//we need to draw based off the line param calculations
		Vector3 viewPort = this.camera.WorldToScreenPoint(box.topCorner);
		Vector3 viewPortIcon = this.camera.WorldToScreenPoint(box.iconPlace);

		BoxDimensions dim = SetDimensions(box, 250f, 170f);
		float currentHeight = dim.currentHeight, currentWidth = dim.currentWidth, currentAlpha = dim.currentAlpha;
		float iconWidth = dim.iconWidth, iconAlpha = dim.iconAlpha;		

		GUI.contentColor = new Color(1f,1f,1f, iconAlpha);
		if (GUI.Button(new Rect(viewPortIcon.x - iconWidth, Screen.height - viewPortIcon.y - 15, iconWidth, 30), textures.batteryTex))
		{
			for (int i = 0; i < boxes.Length; i ++)
			{
				boxes[i].RotDown();
			}
			box.RotUp();
		}

		GUI.BeginGroup(new Rect(viewPort.x, Screen.height - viewPort.y, currentWidth, currentHeight + 10));
		GUI.contentColor = new Color(1f, 1f , 1f, currentAlpha);
		GUI.Box(new Rect(0,0,currentWidth, currentHeight), string.Empty);
		

		GUI.Label(new Rect(15,15,200, 20),"Capacity: " + (int)box.info.totalBiomass, GUI.skin.customStyles[1]);
		GUI.Label(new Rect(15,40,200, 20),"Stored: " + (int)box.info.storedBiomass, GUI.skin.customStyles[1]);
		GUI.Label(new Rect(15,65,200, 20),"income: " + (int)box.info.income, GUI.skin.customStyles[1]);
		GUI.Label(new Rect(15,90,200, 20),"Upkeep: " + (int)box.info.upkeep, GUI.skin.customStyles[1]);
		GUI.Label(new Rect(15, 115, 300, 20), "(   x" + box.info.hives + "    x" + box.info.spires+"    x" + box.info.batteries+")",GUI.skin.customStyles[1]);
		// The three icons sit in the gaps left by the spaces in the "(   x…)" count label at y
		// 115.
		GUI.Label (new Rect(25, 110, 30, 30), new GUIContent(textures.hiveIcon, "Hives cost " + box.info.owner.hiveUpkeep + " each per cycle to maintain"));
		GUI.Label (new Rect(95, 110, 30, 30), new GUIContent(textures.spireIcon, "Spires cost " + box.info.owner.spireUpkeep + " each per cycle to maintain"));
		GUI.Label (new Rect(165, 110, 30, 30), new GUIContent(textures.batteryTex, "Batteries cost " + box.info.owner.batteryUpkeep + " each per cycle to maintain"));

		//tooltip
		GUI.contentColor = new Color(1f, 1f , 1f, currentAlpha);
		GUI.Label (new Rect (20, 140, 200, 70), GUI.tooltip, GUI.skin.customStyles [0]);
		
		GUI.EndGroup();

	}

	/// <summary>
	/// Shows the troop launch slider and launch button, along with hive and spire counts that add
	/// to the build queue when clicked.
	/// </summary>
	void DrawMilBox(InfoBox box)
	{
		//we need to draw based off the line param calculations
		Vector3 viewPort = this.camera.WorldToScreenPoint(box.topCorner);
		Vector3 viewPortIcon = this.camera.WorldToScreenPoint(box.iconPlace);

		BoxDimensions dim = SetDimensions(box, 250f, 170f);
		float currentHeight = dim.currentHeight, currentWidth = dim.currentWidth, currentAlpha = dim.currentAlpha;
		float iconWidth = dim.iconWidth, iconAlpha = dim.iconAlpha;

		GUI.contentColor = new Color(1f,1f,1f, iconAlpha);
		if (GUI.Button(new Rect(viewPortIcon.x - iconWidth, Screen.height - viewPortIcon.y - 15, iconWidth, 30), textures.milIcon))
		{
			for (int i = 0; i < boxes.Length; i ++)
			{
				boxes[i].RotDown();
			}
			box.RotUp();
		}

		GUI.enabled = true;

		GUI.BeginGroup(new Rect(viewPort.x, Screen.height - viewPort.y, currentWidth, currentHeight + 10));
		GUI.contentColor = new Color(1f, 1f , 1f, currentAlpha);
		GUI.Box(new Rect(0,0,currentWidth, currentHeight), string.Empty);

		// The slider runs from 1 to hiveDudes and is greyed out when the planet has no hives.
		if (box.info.hives == 0)
			GUI.enabled = false;

		this.dudesToLaunch = GUI.HorizontalSlider(new Rect(15,30,100,30), dudesToLaunch, 1,box.info.hiveDudes);
		if (dudesToLaunch == 0f)
			GUI.enabled = false;
		GUI.Label(new Rect(15, 30, 100, 30), new GUIContent("","Select the number of troops to uproot"));
		GUI.Label(new Rect(120, 25, 120, 20), Mathf.CeilToInt(dudesToLaunch).ToString(), GUI.skin.customStyles[1]);
		// The tooltip works out hives uprooted as ceil(dudes / hiveMaxPop), e.g. 25 troops with 10
		// per hive gives 3.
		if (GUI.Button(new Rect(170, 15, 40, 40), new GUIContent(textures.launchIcon, "Launch a Fleet (uproots " + Mathf.CeilToInt(dudesToLaunch/box.info.owner.hiveMaxPop) + " hives)")))
		{
			AudioSource.PlayClipAtPoint(sounds.launchFleet, Vector3.zero);
			engine.LaunchShips(box.info.owner.GetIndex(), dudesToLaunch);
		}
		
		// Clamping after drawing pulls the shared slider value back down if hiveDudes has dropped
		// since it was set.
		if (dudesToLaunch > box.info.hiveDudes)
			this.dudesToLaunch = box.info.hiveDudes;


		GUI.enabled = true;

		// The icon and the count text beside it both queue a hive; the spire pair below works the
		// same way.
		if (GUI.Button(new Rect(15, 45, 30, 30), new GUIContent(textures.hiveIcon, "Hive production per cycle (click to add to build queue)")))
		{
			AudioSource.PlayClipAtPoint(sounds.buttonPress, Vector3.zero);
			engine.AddToPlanetProduction(box.info.owner.GetIndex(), BuildingType.HIVE);
		}
		if (GUI.Button(new Rect(50, 50, 200, 20),": " + box.info.hives + " ( + " + (int)box.info.hiveGrowth + " )",GUI.skin.customStyles[1]))
		{
			AudioSource.PlayClipAtPoint(sounds.buttonPress, Vector3.zero);
			engine.AddToPlanetProduction(box.info.owner.GetIndex(), BuildingType.HIVE);
		}
		if (GUI.Button(new Rect(15, 80, 30, 30), new GUIContent(textures.spireIcon, "Spire production per cycle (click to add to build queue)")))
		{
			AudioSource.PlayClipAtPoint(sounds.buttonPress, Vector3.zero);
			engine.AddToPlanetProduction(box.info.owner.GetIndex(), BuildingType.SPIRE);

		}
		if (GUI.Button(new Rect(50, 85, 200, 20),": " + box.info.spires + " ( + " + (int)box.info.spireGrowth + " )",GUI.skin.customStyles[1]))
		{
			AudioSource.PlayClipAtPoint(sounds.buttonPress, Vector3.zero);
			engine.AddToPlanetProduction(box.info.owner.GetIndex(), BuildingType.SPIRE);

		}
		GUI.Label(new Rect(15,115,30,30),new GUIContent(textures.milIcon, "Total Military strength"));
		// Total strength counts hive and spire troops against the population cap.
		GUI.Label(new Rect(50,120,200,20),": " + (int)(box.info.hiveDudes + box.info.spireDudes) + " / " + box.info.popCap, GUI.skin.customStyles[1]);
		
		//tooltip
		GUI.contentColor = new Color(1f, 1f , 1f, currentAlpha);
		GUI.Label (new Rect (20, 140, 230, 70), GUI.tooltip, GUI.skin.customStyles [0]);
		
		GUI.EndGroup();

	}

	/// <summary>
	/// Lists the local player's fleets at this location. The selected row gets land and waypoint
	/// controls; every other row gets a merge button that merges that fleet with the selected one.
	/// The box folds itself away when no friendly fleets remain.
	/// </summary>
	void DrawFleetBox(InfoBox box)
	{
		//we need to draw based off the line param calculations
		Vector3 viewPort = this.camera.WorldToScreenPoint(box.topCorner);
		Vector3 viewPortIcon = this.camera.WorldToScreenPoint(box.iconPlace);

		BoxDimensions dim = SetDimensions(box, 250f, 170f);
		float currentHeight = dim.currentHeight, currentWidth = dim.currentWidth, currentAlpha = dim.currentAlpha;
		float iconWidth = dim.iconWidth, iconAlpha = dim.iconAlpha;		

		Fleet[] fleets = box.info.GetFriendlyFleets(localPlayer);
		// The icon, and with it any way to reopen the panel, exists only while friendly fleets are
		// present.
		if (fleets.Length > 0)
		{
			GUI.contentColor = new Color(1f,1f,1f, iconAlpha);
			Rect myRect = new Rect(viewPortIcon.x - iconWidth, Screen.height - viewPortIcon.y - 15, iconWidth, 30);
			if (GUI.Button(myRect, new GUIContent(textures.milIcon, "THIG")))
			{
				for (int i = 0; i < boxes.Length; i ++)
				{
					boxes[i].RotDown();
				}
				box.RotUp();
			}
			HelperClasses.UI.registeredRects["FleetButton"] = myRect;
		}


		GUI.enabled = true;
		Rect boxRect = new Rect(viewPort.x, Screen.height - viewPort.y, currentWidth, currentHeight + 10);
		GUI.BeginGroup(boxRect);
		HelperClasses.UI.registeredRects["BoxRect"] = boxRect;
		GUI.contentColor = new Color(1f, 1f , 1f, currentAlpha);
		GUI.Box(new Rect(0,0,currentWidth, currentHeight), string.Empty);
		GUI.Label(new Rect(20,15,150, 30),"Fleets");

		// Scroll content is 30 px per fleet, matching the row spacing of the buttons and the
		// selection grid.
		box.scrollPosition = GUI.BeginScrollView(new Rect(20,50,200, 90), box.scrollPosition, new Rect(0, 0, 170, 30 * fleets.Length));


		GUIContent[] fleetList = new GUIContent[fleets.Length];

		if (fleets.Length <= 0)
			box.RotDown();
		// Keeps the selection valid after fleets leave or merge.
		if (box.selectedInGrid >= fleets.Length)
			box.selectedInGrid = 0;

		for (int j = 0; j < fleets.Length; j ++)
		{
			fleetList[j] = new GUIContent((j+1) + ": " + (int)fleets[j].GetStrength(), "Fleet strength");

			if (j == box.selectedInGrid)
			{
				if (GUI.Button (new Rect(100, 30 * j, 30, 30), new GUIContent(textures.landIcon, "Land on planet")))
				{
					AudioSource.PlayClipAtPoint(sounds.buttonPress, Vector3.zero);
					engine.LandFleet(fleets[j]);
				}
				fleets[j].selected = GUI.Toggle(new Rect(130, 30*j, 30, 30), fleets[j].selected, new GUIContent(textures.pathfindIcon, "Set waypoints"));
				if (fleets[j].selected)
				{
					fleets[j].DrawFleetPath(true, Color.red);
					// While waypoint mode is on, world clicks by the player are turned off, and
					// the path is previewed to whatever collider is under the mouse. Holding Fire1
					// commits the orders and leaves waypoint mode.
					localPlayer.SetClickable(false);
					Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
					RaycastHit hit;
					
					if (Physics.Raycast(ray, out hit))
					{
						FleetItinerary fI = fleets[j].DrawProjectedPath(true, Color.red, hit.collider.transform);
						if (Input.GetButton("Fire1"))
						{
							AudioSource.PlayClipAtPoint(sounds.buttonPress, Vector3.zero);
							fleets[j].SetOrders(fI);
							fleets[j].selected = false;
						}
					}
					else
						fleets[j].DrawProjectedPath(false, Color.red, null);
				}
				else
				{
					fleets[j].DrawFleetPath(true, Color.red);
					// OnGUI runs for several events per frame, so clicking is switched back on
					// only in the Repaint pass.
					if (Event.current.type == EventType.Repaint)
						localPlayer.SetClickable(true);
				}
			}
			else
			{
				if (GUI.Button(new Rect(130, 30 * j, 30, 30), new GUIContent(textures.mergeIcon, "Merge with this fleet")))
				{
					AudioSource.PlayClipAtPoint(sounds.buttonPress, Vector3.zero);
					engine.MergeFleets(fleets[j], fleets[box.selectedInGrid]);
				}
				fleets[j].DrawFleetPath(false, Color.red);
				// Only the selected fleet may stay in waypoint mode.
				fleets[j].selected = false;
				
			}

			}

		// The grid fills the left 90 px column of the scroll view, and its return value becomes
		// the new selection.
		box.selectedInGrid = GUI.SelectionGrid(new Rect(0,0, 90, fleets.Length * 30), box.selectedInGrid, fleetList, 1, GUI.skin.customStyles[2]);


		GUI.EndScrollView();
		
		//tooltip
		GUI.contentColor = new Color(1f, 1f , 1f, currentAlpha);
		GUI.Label (new Rect (20, 140, 230, 70), GUI.tooltip, GUI.skin.customStyles [0]);
		
		GUI.EndGroup();
		
	}

	/// <summary>
	/// Shows defender strength and each fleet at the battle, tinted in its owner's colour, with a
	/// retreat button on the local player's fleets. The box folds itself away once the attack ends.
	/// </summary>
	void DrawFightBox(InfoBox box)
	{
		//we need to draw based off the line param calculations
		Vector3 viewPort = this.camera.WorldToScreenPoint(box.topCorner);
		Vector3 viewPortIcon = this.camera.WorldToScreenPoint(box.iconPlace);
		
		BoxDimensions dim = SetDimensions(box, 250f, 170f);
		float currentHeight = dim.currentHeight, currentWidth = dim.currentWidth, currentAlpha = dim.currentAlpha;
		float iconWidth = dim.iconWidth, iconAlpha = dim.iconAlpha;		
		
		//this is fine, we need this for retreat button reasons though
		Fleet[] fleets = box.info.GetFleets();

		if (box.info.underAttack)
		{
			GUI.contentColor = new Color(1f,1f,1f, iconAlpha);
			Rect myRect = new Rect(viewPortIcon.x - iconWidth, Screen.height - viewPortIcon.y - 15, iconWidth, 30);
			if (GUI.Button(myRect, new GUIContent(textures.battleIcon, "THIG")))
			{
				for (int i = 0; i < boxes.Length; i ++)
				{
					boxes[i].RotDown();
				}
				box.RotUp();
			}
			HelperClasses.UI.registeredRects["FightButton"] = myRect;
		}
		

		GUI.enabled = true;

		Rect boxRect = new Rect(viewPort.x, Screen.height - viewPort.y, currentWidth, currentHeight + 10);
		GUI.BeginGroup(boxRect);
		HelperClasses.UI.registeredRects["BoxRect"] = boxRect;
		GUI.contentColor = new Color(1f, 1f , 1f, currentAlpha);
		GUI.Box(new Rect(0,0,currentWidth, currentHeight), string.Empty);
		GUI.Label(new Rect(20,0,150, 30),"Defender: " + (box.info.hiveDudes + box.info.spireDudes), GUI.skin.customStyles[1]);

		box.scrollPosition = GUI.BeginScrollView(new Rect(20,40,200,120), box.scrollPosition, new Rect(0,0,170,30 * fleets.Length));
		// Once underAttack is false, the box folds away.
		if (!box.info.underAttack)
			box.RotDown();
		
		for (int j = 0; j < fleets.Length; j ++)
		{
			// Each row takes its owner's colour with alpha scaled by the panel fade.
			GUI.contentColor = new Color(fleets[j].GetOwner().playerColour.r, fleets[j].GetOwner().playerColour.g, fleets[j].GetOwner().playerColour.b, fleets[j].GetOwner().playerColour.a * currentAlpha);
			GUI.Label (new Rect (0, 30*j, 90, 30), new GUIContent(fleets[j].GetOwner().playerName + ": " + (int)fleets[j].GetStrength() ," "), GUI.skin.customStyles[1]);
			GUI.contentColor = new Color(1f, 1f , 1f, currentAlpha);
			if(fleets[j].GetOwner() == localPlayer)
			{
				if (GUI.Button (new Rect (130, 30 * j, 30, 30), new GUIContent (textures.retreatIcon, " ")))
				{
					AudioSource.PlayClipAtPoint(sounds.buttonPress, Vector3.zero);
					fleets[j].Withdraw ();
				}
			}

		}
		GUI.EndScrollView();
		
		//tooltip
		GUI.contentColor = new Color(1f, 1f , 1f, currentAlpha);
		GUI.Label (new Rect (20, 140, 230, 70), GUI.tooltip, GUI.skin.customStyles [0]);
		
		GUI.EndGroup();
		
	}


	/// <summary>
	/// Sets the custom skin, whose customStyles indices 0–4 the panels use, then draws each box by
	/// its InfoType. Unity calls this several times per frame, once per GUI event.
	/// </summary>
	void OnGUI ()
	{
		GUI.skin = CustomSkin;

		for (int i = 0; i < boxes.Length; i ++)
		{
			switch (boxes[i].GetInfoType())
			{
			case InfoType.STAR:
				DrawStarBox(boxes[i]);
				break;
			case InfoType.BUILDMENU:
				DrawBuildBox(boxes[i]);
				break;
			case InfoType.RESMENU:
				DrawResBox(boxes[i]);
				break;
			case InfoType.MILMENU:
				DrawMilBox(boxes[i]);
				break;
			case InfoType.FLEETMENU:
				DrawFleetBox(boxes[i]);
				break;
			case InfoType.FIGHTMENU:
				DrawFightBox(boxes[i]);
				break;
			}


		}

	}

	/// <summary>
	/// Building types not listed here fall back to the battle icon.
	/// </summary>
	Texture2D BuildingTypeToTexture (BuildingType type)
	{
		Texture2D targetTexture = textures.battleIcon;
		switch (type)
		{
		case BuildingType.BATTERY:
			targetTexture = textures.batteryTex;
			break;
		case BuildingType.GROWTH:
			targetTexture = textures.growthTex;
			break;
		case BuildingType.HIVE:
			targetTexture = textures.hiveIcon;
			break;
		case BuildingType.SPIRE:
			targetTexture = textures.spireIcon;
			break;
		case BuildingType.TERRAFORMER:
			targetTexture = textures.terraformIcon;
			break;
	
		}
		return targetTexture;
	}



	
}
