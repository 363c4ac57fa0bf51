/*
 * Holds one networked player's state and drives that player's input, camera moves and GUI. That
 * state is the indices of owned stars, the owned fleets, three faction reputations and a list of
 * on-screen notifications. SetEngine stores the GameEngine and sends its view ID to the other
 * peers. Begin then sets gameStarted on every peer by RPC, and only after that does Update pass
 * input to DoInputs. Selection, focus and overview share the selected, focussed and inOverview
 * fields, and coroutines wait for the camera to move before highlighting a star. Input,
 * notifications and GUI run only on the instance whose networkView.isMine is true; the other
 * copies receive name, colour, readiness and votes through RPCs.
 */
using UnityEngine;
using System.Collections;

public class PlayerScript : MonoBehaviour {
	[System.Serializable]
	public class SoundClass {
		public AudioClip nextPlanet;
		public AudioClip prevPlanet;
		public AudioClip overviewOn;
		public AudioClip overviewOff;
		public AudioClip alertSound;
	}
	
	private int[] knownStars;
	// UI variables
	public float preferredGamespeed = 5f;
	public int preferredStars = 200;
	public float preferredStarfieldDiameter = 300f;
	
	public SoundClass sounds;
	
	public Color playerColour = new Color(0f, 0f, 1f);
	public string playerName = "Player (lol)";
	
	//UI
	public GUIStyle buttonLeft;
	public GUIStyle buttonRight;
	public GUIStyle buttonOverview;
	public GUIStyle buttonOverviewLeft;
	public GUIStyle buttonOverviewRight;
	
	public GUIStyle notificationBox;
	public GUIStyle notificationBoxText;
	
	public GUIStyle rtfuToggle;
	
	private GameEngine engine;
	private VectorGui lineControl;
	
	/// <summary>
	/// 9999 means no star is selected, and every check against 9999 in this class tests for that.
	/// </summary>
	private int selected = 9999;
	private bool focussed;
	private bool gameStarted;
	private bool ready = false;
	/// <summary>
	/// canClick is recomputed every frame in Update from canClickOverride and the mouse-over-GUI
	/// flag. canClickOverride changes only through SetClickable, which applies the new value one
	/// fixed step late.
	/// </summary>
	private bool canClick = true;
	private bool canClickOverride = true;
	
	// click checks
	private int clicks = 0;
	
	// notifications
	private float noteWindowTime = 0f;
	
	// click nav variables
	private bool inOverview = false;
	
	// Animation timers
	private float timeFocussed;
	private float timeInOverview;
	
	public int playerNumber = 999;
	public bool stillIn = true;
	
	/// <summary>
	/// Indices into engine.stars, kept in capture order because AddStar appends at the end.
	/// GetNextStar cycles through them in that order.
	/// </summary>
	private int[] myStars = new int[0];
	private HelperClasses.Fleet[] myFleets = new HelperClasses.Fleet[0];
	
	/// <summary>
	/// Slots 0, 1 and 2 belong to VIRALI, AMARIL and KALDOR, following the switch statements below.
	/// IncrementReputation clamps the values to the range -100..100.
	/// </summary>
	private float[] reputations = new float[3];
	
	private bool notesWindowUp = false;
	private HelperClasses.Notification[] notes = new HelperClasses.Notification[0];
	
	void Start () {
	}
	
	public int GetOwnedStars() {
		return myStars.Length;
	}
	
	public void KillPlayer() {
		// RPCMode.All includes this peer, so every copy of this player abandons its stars and
		// destroys itself.
		networkView.RPC("DisablePlayer", RPCMode.All);
	}
	
	[RPC]
	void DisablePlayer() {
		for(int i = 0; i < myStars.Length; i++) {
			engine.stars.GetStarAtIndex(myStars[i]).Abandon();
		}
		// Always destroys index 0 until the array is empty, so the loop depends on each Destroy
		// call shrinking myFleets, as RemoveFleet does.
		while(myFleets.Length > 0) {
			myFleets[0].Destroy();
		}
		Debug.Log("Goodbye");
		Destroy(gameObject);
	}
	
	public bool GetReady() {
		return ready;
	}
	
	public void Begin() {
		networkView.RPC("netBegin", RPCMode.All);
	}
	
	[RPC]
	void netBegin() {
		gameStarted = true;
	}
	
	public void SetClickable(bool clickable) {
		// The new value is applied by WaitAndChange after the next fixed update, and Update copies
		// it into canClick on the frame after that.
		StartCoroutine(WaitAndChange(clickable));
	}
	
	IEnumerator WaitAndChange(bool setval) {
		yield return new WaitForFixedUpdate();
		canClickOverride = setval;
	}
	// Notification functions
	public void AddNote(HelperClasses.Notification newNote) {
		// The new note goes into slot 0 and each older note moves down one slot, with its target
		// yPos pushed down by its own yOffset. UpdateNotes then eases currentYPos toward that
		// target, so the list slides down. With two notes, the new array has length 3: the new
		// note at 0, old 0 at 1, old 1 at 2.
		HelperClasses.Notification[] newNotes = new HelperClasses.Notification[notes.Length + 1];
		for(int i = 0; i < newNotes.Length; i++) {
			if(i == 0) {
				newNotes[i] = newNote;
			}
			else {
				newNotes[i] = notes[i - 1];
				newNotes[i].yPos += newNotes[i].yOffset;
			}
		}
		notes = newNotes;
		if(!notesWindowUp) {
			notesWindowUp = true;
		}
	}
	
	/// <summary>
	/// Builds an array one shorter than notes and skips the first element that is reference-equal
	/// to note. After that match, index is 1 and every later element shifts left. If note is
	/// absent, the bounds guard drops the last element instead.
	/// </summary>
	private void DeleteNote(HelperClasses.Notification note) {
		HelperClasses.Notification[] newNotes = new HelperClasses.Notification[notes.Length - 1];
		int index = 0;
		for (int i = 0; i < notes.Length; i++) {
			if (index == 0 && notes[i] == note) {
				index = 1;
			}
			else if (i - index < newNotes.Length) {
				newNotes[i - index] = notes[i];
			}
		}
		notes = newNotes;
		// When the last note goes, the window closes and noteWindowTime restarts at 1, so the box
		// shrinks from full size over one second.
		if(notes.Length == 0) {
			notesWindowUp = false;
			noteWindowTime = 1f;
		}
	}
	
	private void UpdateNotes() {
		// Notwindow
		if(!notesWindowUp)  {
			// The window closes at 1 per second and opens at 2 per second. Any small overshoot
			// past 0 or 1 is clamped by Mathf.Lerp in OnGUI.
			if(noteWindowTime > 0) {
				noteWindowTime -= Time.deltaTime;
			}
		}
		if(notesWindowUp) {
			if(noteWindowTime < 1f) {
				noteWindowTime += Time.deltaTime * 2f;
			}
		}
		
		for(int i = 0; i < notes.Length; i++) {
			notes[i].existTime -= Time.deltaTime;
			notes[i].currentYPos = Mathf.Lerp(notes[i].currentYPos, notes[i].yPos, Time.deltaTime * 3f);
			// While more than 7.5 s remain, alpha rises as existTime falls toward 7.5. At 7.75, t
			// is 0.5 and alpha is 0.5; at 8 or above, alpha is 0.
			if(notes[i].existTime > 7.5) {
				notes[i].displayColour = new Color(notes[i].displayColour.r, notes[i].displayColour.g, notes[i].displayColour.b, Mathf.Lerp(1f, 0f, (notes[i].existTime - 7.5f) * 2f));
			}
			else if(notes[i].existTime < 2f) {
				// In the last 2 s, alpha is existTime / 2, so 1 s left gives 0.5. Meanwhile yPos
				// grows by 150 px per second, which moves the note down the screen in GUI
				// coordinates.
				notes[i].displayColour = new Color(notes[i].displayColour.r, notes[i].displayColour.g, notes[i].displayColour.b, Mathf.Lerp(0f, 1f, notes[i].existTime / 2f));
				notes[i].yPos += Time.deltaTime * 150f;
			}
			else {
				notes[i].displayColour = new Color(notes[i].displayColour.r, notes[i].displayColour.g, notes[i].displayColour.b, 1f);
			}
			// Destroy note
			if(notes[i].existTime <= 0) {
				// Removing the last remaining note also closes the window.
				DeleteNote(notes[i]);
			}
		}
	}
	
	public void AddStar(int newStar) {
		int[] newStars = new int[myStars.Length + 1];
		for(int i = 0; i < newStars.Length; i++) {
			if(i == myStars.Length) {
				newStars[i] = newStar;
			}
			else {
				newStars[i] = myStars[i];
			}
		}
		myStars = newStars;
		
		// Only the owning peer warns about the capture.
		if(networkView.isMine) {
			WarnPlayer(playerColour, newStar, "Captured " + engine.stars.GetStarAtIndex(newStar).GetName());
		}
		
		Debug.Log("Now owns " + myStars.Length + " stars.");
	}
	/// <summary>
	/// Defocuses first because DeFocus reads the star at selected, which is about to leave the
	/// list.
	/// </summary>
	public void RemoveStar (int removed) {
		if(focussed && selected == removed) {
			DeFocus();
		}
		// This is a two-pass removal. The first pass compacts the non-matching entries to the
		// front and counts every match in index, so duplicates all go. The second pass trims the
		// array to Length - index. Removing 7 from [4,7,9] gives [4,9,0], then [4,9].
		int[] newStars = new int[myStars.Length];
		int index = 0;
		for(int i = 0; i < myStars.Length; i++) {
			if(myStars[i] == removed) {
				index += 1;
			}
			else {
				newStars[i - index] = myStars[i];
			}
		}
		myStars = newStars;
		newStars = new int[myStars.Length - index];
		for(int i = 0; i < newStars.Length; i++) {
			newStars[i] = myStars[i];
		}
		myStars = newStars;
		Debug.Log("Now owns " + myStars.Length + " stars.");
	}
	
	/// <summary>
	/// The sound and the flashing triangle run only on the owning peer. The note is added on any
	/// peer that calls this, but only the owner's Update advances notes and only the owner's OnGUI
	/// draws them.
	/// </summary>
	public void WarnPlayer(Color warnColour, int index, string warningMessage) {
		if(networkView.isMine) {
			StartCoroutine(MakeWarning(warnColour, index));
		}
		
		// Add a notification to display for the player.
		AddNote(new HelperClasses.Notification(warningMessage, warnColour, index));
	}
	
	/// <summary>
	/// Returns the neighbour of selected, wrapping at both ends. With [4,7,9] and selected 9, true
	/// gives 4; with selected 4, false gives 9. If selected is not owned, it returns the first
	/// owned star.
	/// </summary>
	public int GetNextStar(bool direction) {
		for(int i = 0; i < myStars.Length; i++) {
			if(myStars[i] == selected) {
				if(direction) {
					if(i == (myStars.Length - 1)) {
						return myStars[0];
					}
					else {
						return myStars[i+1];
					}
				}
				else {
					if(i == 0) {
						return myStars[(myStars.Length - 1)];
					}
					else {
						return myStars[i-1];
					}
				}
			}
		}
		return myStars[0];
	}
	
	/// <summary>
	/// Besides appending the fleet here, also registers it with the engine.
	/// </summary>
	public void AddFleet(HelperClasses.Fleet newFleet) {
		HelperClasses.Fleet[] newFleets = new HelperClasses.Fleet[myFleets.Length + 1];
		for(int i = 0; i < newFleets.Length; i++) {
			if(i == myFleets.Length) {
				newFleets[i] = newFleet;
			}
			else {
				newFleets[i] = myFleets[i];
			}
		}
		myFleets = newFleets;
		
		engine.AddFleet(newFleet);
	}
	
	/// <summary>
	/// Uses the same two-pass compact-and-trim removal as RemoveStar, so every entry equal to
	/// removed is dropped.
	/// </summary>
	public void RemoveFleet(HelperClasses.Fleet removed) {
		HelperClasses.Fleet[] newFleets = new HelperClasses.Fleet[myFleets.Length];
		int index = 0;
		for(int i = 0; i < myFleets.Length; i++) {
			if(myFleets[i] == removed) {
				index += 1;
			}
			else {
				newFleets[i - index] = myFleets[i];
			}
		}
		myFleets = newFleets;
		newFleets = new HelperClasses.Fleet[myFleets.Length - index];
		for(int i = 0; i < newFleets.Length; i++) {
			newFleets[i] = myFleets[i];
		}
		myFleets = newFleets;
	}
	
	void DoInputs() {
		if(Input.GetButtonDown("select") && canClick) {
			//click detection
			Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
			RaycastHit hit;
			// Star clicks are ignored while focussed.
			if (Physics.Raycast(ray, out hit) && !focussed) {
				int theIndex = hit.collider.GetComponent<StarScript>().GetIndex();
				// Clicking a different star clears the old highlight and info box at once. The new
				// selection waits for ClickCounter.
				if(theIndex != selected) {
					// deselect the star system
					engine.stars.DeselectAll();
					if(selected != 9999) {
						engine.stars.GetStarAtIndex(selected).OpenInfoBox(false);
					}
				}
				// Each click starts its own counter coroutine. ClickCounter decides between select
				// and focus half a second later.
				StartCoroutine(ClickCounter(theIndex, hit.collider.transform.position));
			}
		}
		// The hotkeys queue a building on the selected star and do nothing when no star is
		// selected.
		if(Input.GetKeyDown("g")) {
			if(selected != 9999) {
				engine.AddToPlanetProduction(selected, HelperClasses.BuildingType.GROWTH);
			}
		}
		if(Input.GetKeyDown("b")) {
			if(selected != 9999) {
				engine.AddToPlanetProduction(selected, HelperClasses.BuildingType.BATTERY);
			}
		}
		if(Input.GetKeyDown("t")) {
			if(selected != 9999) {
				engine.AddToPlanetProduction(selected, HelperClasses.BuildingType.TERRAFORMER);
			}
		}
		if(Input.GetButtonDown("Overview") && !focussed) {
			StartCoroutine(ToggleOverview());
		}
		// Moving to the next or previous star needs a selection and at least two owned stars.
		if(Input.GetButtonDown("next") && selected != 9999 && myStars.Length > 1) {
			StartCoroutine(GoToNextStar(true));
		}
		if(Input.GetButtonDown("prev") && selected != 9999 && myStars.Length > 1) {
			StartCoroutine(GoToNextStar(false));
		}
		
		// Escape steps back one level: from focus to plain selection, or from selection to nothing
		// selected.
		if(Input.GetKeyDown("escape")) {
			if(selected != 9999) {
				if(focussed) {
					DeFocus();
				}
				else {
				engine.stars.DeselectAll();
				engine.stars.GetStarAtIndex(selected).OpenInfoBox(false);
				selected = 9999;
				}
			}
		}
		// Only a star owned by this player can be focused.
		if(Input.GetButtonDown("focus") && selected != 9999 && !focussed && engine.stars.GetStarAtIndex(selected).GetOwner() == this) {
			FocusOnStar(selected);
		}
	}
	
	/// <summary>
	/// Started by clicking a notification. The camera moves now, and the highlight waits 0.5 s. The
	/// stillSelected check stops a late coroutine from highlighting a star after another one has
	/// been chosen.
	/// </summary>
	IEnumerator SelectStarByIndex(int starToSelect) {
		if(focussed) {
			DeFocus();
		}
		engine.stars.DeselectAll();
		if(selected != 9999) {
			engine.stars.GetStarAtIndex(selected).OpenInfoBox(false);
		}
		selected = starToSelect;
		
		int stillSelected = selected;
		
		engine.SetPos(selected);
		engine.cam.SetDistance(120f);
		yield return new WaitForSeconds(0.5f);
		if(selected == stillSelected && selected != 9999) {
			engine.stars.Select(3, selected, true);
			engine.stars.GetStarAtIndex(selected).OpenInfoBox(true);
		}
	}
	
	/// <summary>
	/// When focussed, the focus moves straight to the neighbour. In overview only the sound plays.
	/// Otherwise the same delayed selection as SelectStarByIndex runs.
	/// </summary>
	IEnumerator GoToNextStar(bool direction) {
		if(direction) {
			AudioSource.PlayClipAtPoint(sounds.nextPlanet, Vector3.zero);
		}
		else {
			AudioSource.PlayClipAtPoint(sounds.prevPlanet, Vector3.zero);
		}
		if(focussed) {
			DeFocus();
			FocusOnStar(GetNextStar(direction));
		}
		else if(!inOverview) {
			engine.stars.DeselectAll();
			if(selected != 9999) {
				engine.stars.GetStarAtIndex(selected).OpenInfoBox(false);
			}
			selected = GetNextStar(direction);
			
			int stillSelected = selected;
			
			engine.SetPos(selected);
			engine.cam.SetDistance(120f);
			yield return new WaitForSeconds(0.5f);
			if(selected == stillSelected && selected != 9999) {
				engine.stars.Select(3, selected, true);
				engine.stars.GetStarAtIndex(selected).OpenInfoBox(true);
			}
		}
	}
	
	/// <summary>
	/// Entering the overview pulls the camera back to twice the field radius, centred on the
	/// origin, and calls DrawColours one second later. Leaving it returns to distance 120 on the
	/// selected star and reselects that star after one second.
	/// </summary>
	IEnumerator ToggleOverview() {		
		if(!inOverview) {
			timeInOverview = 0f;
			if(focussed) {
				// Calls the star's own DeFocus rather than this class's DeFocus, so the camera is
				// not sent back to the star before it pulls out.
				engine.stars.GetStarAtIndex(selected).DeFocus();
				focussed = false;
			}
			AudioSource.PlayClipAtPoint(sounds.overviewOn, Vector3.zero);
			
			engine.cam.SetDistance(engine.rules.fieldRadius * 2f);
			engine.cam.SetPos(Vector3.zero);
			engine.stars.DeselectAll();
			inOverview = true;
			
			yield return StartCoroutine(WaitForTime(1f));
			engine.stars.DrawColours();
		}
		
		else {
			timeInOverview = 1f;
			engine.stars.DeselectAll();
			AudioSource.PlayClipAtPoint(sounds.overviewOff, Vector3.zero);
			
			engine.cam.SetDistance(120f);
			inOverview = false;
			
			if(selected != 9999) {
				engine.SetPos(selected);
			}
			
			yield return StartCoroutine(WaitForTime(1f));
			
			if(selected != 9999) {
				engine.stars.Select(3, selected, true);
				engine.stars.GetStarAtIndex(selected).OpenInfoBox(true);
			}
		}
		
	}
	
	/// <summary>
	/// Draws three triangles on the star 0.1 s apart, at 1, 0.66 and 0.33 of warnColour's alpha.
	/// </summary>
	IEnumerator MakeWarning(Color warnColour, int index) {
		AudioSource.PlayClipAtPoint(sounds.alertSound, Vector3.zero);
		lineControl.AddWarningTriangle(new HelperClasses.Triangle(engine.stars.GetStarAtIndex(index).transform, 20f, warnColour));
		yield return StartCoroutine(WaitForTime(0.1f));
		lineControl.AddWarningTriangle(new HelperClasses.Triangle(engine.stars.GetStarAtIndex(index).transform, 20f, new Color(warnColour.r, warnColour.g, warnColour.b, warnColour.a * 0.66f)));
		yield return StartCoroutine(WaitForTime(0.1f));
		lineControl.AddWarningTriangle(new HelperClasses.Triangle(engine.stars.GetStarAtIndex(index).transform, 20f, new Color(warnColour.r, warnColour.g, warnColour.b, warnColour.a * 0.33f)));
	}
	
	/// <summary>
	/// Callers use yield return StartCoroutine(WaitForTime(...)) to pause for that many seconds.
	/// </summary>
	IEnumerator WaitForTime(float time) {
		yield return new WaitForSeconds(time);
	}
	
	void Update() {
		if(focussed) {
			timeFocussed += Time.deltaTime * 2f;
		}
		else if(!focussed) {
			timeFocussed -= Time.deltaTime * 2f;
		}
		
		if(inOverview) {
			timeInOverview += Time.deltaTime * 2f;
		}
		else if(!inOverview) {
			timeInOverview -= Time.deltaTime * 2f;
		}
		
		// Copies that belong to other peers skip input, notifications and the ready flag.
		if(networkView.isMine) {
			UpdateNotes();
			
			// Clicks are blocked while the override is off or the mouse is over the GUI.
			if(canClickOverride == false) {
				canClick = false;
			}
			else if(HelperClasses.UI.isMouseOverGUI) {
				canClick = false;
			}
			else {
				canClick = true;
			}
			if(gameStarted) {
				DoInputs();
			}
			// The server is always ready; a client sets ready through the toggle in OnGUI.
			if(Network.isServer) {
				ready = true;
			}
		}
	}
	
	/// <summary>
	/// The star's Focus returns the transform to follow, and the camera tracks it at distance 10.
	/// The arrow fade restarts from 0.
	/// </summary>
	void FocusOnStar(int selectThis) {
		timeFocussed = 0f;
		inOverview = false;
		
		Transform starTransform = engine.stars.GetStarAtIndex(selectThis).Focus();
		engine.stars.DeselectAll();
		selected = selectThis;
		engine.cam.TrackPos(starTransform);
		engine.cam.SetDistance(10f);
		focussed = true;
	}
	/// <summary>
	/// Undoes FocusOnStar: the camera goes back to distance 120 on the same star, which is
	/// highlighted again with its info box open.
	/// </summary>
	void DeFocus() {
		timeFocussed = 1f;
		engine.stars.GetStarAtIndex(selected).DeFocus();
		engine.SetPos(selected);
		engine.cam.SetDistance(120f);
		engine.stars.Select(3, selected, true);
		engine.stars.GetStarAtIndex(selected).OpenInfoBox(true);
		focussed = false;
	}
	
	/// <summary>
	/// Two clicks within 0.5 s: the first coroutine sees clicks == 2 and focuses the star if this
	/// player owns it, then resets clicks to 0, so the second coroutine sees 0 and does nothing.
	/// One click: clicks == 1 selects the star and moves the camera. A double click on a star owned
	/// by someone else does nothing.
	/// </summary>
	IEnumerator ClickCounter(int selectThis, Vector3 where) {
		clicks++;
		yield return new WaitForSeconds(0.5f);
		if(clicks == 1) {
			if(selectThis != selected) {
				inOverview = false;
				engine.stars.Select(3, selectThis, true);
				engine.stars.GetStarAtIndex(selectThis).OpenInfoBox(true);
			}
			selected = selectThis;
			engine.cam.SetPos(where);
			engine.cam.SetDistance(120f);
		}
		if(clicks == 2 && engine.stars.GetStarAtIndex(selectThis).GetOwner() == this) {
			FocusOnStar(selectThis);
		}
		clicks = 0;
	}
	
	/// <summary>
	/// The camera moves at once, and the highlight and selection follow 2 s later in WaitAndSelect.
	/// </summary>
	public void ForceSelectStar(int selectThis) {
		// Immediately move to the star
		engine.SetPos(selectThis);
		engine.cam.SetDistance(120f);
		
		// Select star after a moment, painting arrow
		StartCoroutine(WaitAndSelect(selectThis));
	}
	
	IEnumerator WaitAndSelect(int selectThis) {
		yield return new WaitForSeconds(2f);
		inOverview = false;
		engine.stars.Select(3, selectThis, true);
		engine.stars.GetStarAtIndex(selectThis).OpenInfoBox(true);
		selected = selectThis;
	}
	
	/// <summary>
	/// Runs on the owning side. It stores the engine, ties the line controller to this player and
	/// sends the engine's view ID so the remote copies can find it with NetworkView.Find.
	/// </summary>
	public void SetEngine(GameEngine newEngine) {
		engine = newEngine;
		NetworkViewID engineID = engine.networkView.viewID;
		lineControl = engine.GetLines();
		lineControl.SetPlayer(this);
		networkView.RPC("SetAllEngines", RPCMode.Others, engineID);
	}
	
	[RPC]
	void SetAllEngines(NetworkViewID id) {
		engine = NetworkView.Find(id).GetComponent<GameEngine>();
		lineControl = engine.GetLines();
	}
	
	/// <summary>
	/// Raises the chosen faction by amount, capped at 100, and lowers the other two by half of
	/// amount, floored at -100. Starting from [0,0,0], +10 for AMARIL gives [-5,10,-5]. A faction
	/// not in the switch falls back to slot 0.
	/// </summary>
	public void IncrementReputation(float amount, HelperClasses.Faction fact) {
		int index = 0;
		switch (fact) {
		case HelperClasses.Faction.VIRALI:
			index = 0;
			break;
		case HelperClasses.Faction.AMARIL:
			index = 1;
			break;
		case HelperClasses.Faction.KALDOR:
			index = 2;
			break;
		}
		
		for(int i = 0; i < reputations.Length; i++) {
			if(i == index) {
				reputations[i] += amount;
				if(reputations[i] > 100f) {
					reputations[i] = 100f;
				}
			}
			else {
				reputations[i] -= amount / 2f;
				if(reputations[i] < -100f) {
					reputations[i] = -100f;
				}
			}
		}
	}
	
	/// <summary>
	/// Returns false and leaves the value unchanged if the result would reach -100 or go below it.
	/// At -95, an amount of 5 gives -100, so the call is refused.
	/// </summary>
	public bool DecrementReputation(float amount, HelperClasses.Faction fact) {
		int index = 0;
		switch (fact) {
		case HelperClasses.Faction.VIRALI:
			index = 0;
			break;
		case HelperClasses.Faction.AMARIL:
			index = 1;
			break;
		case HelperClasses.Faction.KALDOR:
			index = 2;
			break;
		}
		
		if(reputations[index] - amount <= -100f) {
			return false;
		}
		
		reputations[index] -= amount;
		return true;
	}
	
	public float GetReputation(HelperClasses.Faction fact) {
		int index = 0;
		switch (fact) {
		case HelperClasses.Faction.VIRALI:
			index = 0;
			break;
		case HelperClasses.Faction.AMARIL:
			index = 1;
			break;
		case HelperClasses.Faction.KALDOR:
			index = 2;
			break;
		}
		
		return reputations[index];
	}
	
	// we would like GUI now, please, sir.
	void OnGUI() {
		if(networkView.isMine) {
			if(!gameStarted) {
				GUI.BeginGroup(new Rect(Screen.width / 5 + 10, 15, Screen.width / 10 * 3 - 20, 300));
				playerName = GUI.TextField(new Rect(0f, 0f, 100f, 30f), playerName);
				if(GUI.Button(new Rect(120f, 0f, 100f, 30f), "Save Settings")) {
					UpdateInfo(engine.viewID);
				}
				GUI.Box(new Rect(0f, 40, Screen.width / 10 * 3 - 20, 100f), string.Empty);
				GUI.Label(new Rect(15, 45, 200, 20), "Set Player colour");
				// Tints the sliders with the current colour as a preview; GUI.color is reset after
				// the group.
				GUI.color = playerColour;
				playerColour = RGBLabelSlider(new Rect(15, 65, Screen.width / 10 * 1.3f, 20f), playerColour);
				GUI.EndGroup();
				GUI.color = new Color(1, 1, 1, 1);
				if(!Network.isServer) {
					ready = GUI.Toggle(new Rect(Screen.width - 170, Screen.height - 50, 150, 40), ready, "READY", rtfuToggle);
				}
				// Any edit to the name, the sliders or the toggle sends the preferences to the
				// chat box and the other peers at once.
				if(GUI.changed) {
					engine.chatBox.SetPrefs(new HelperClasses.ChatInfo(playerName, playerColour));
					networkView.RPC("UpdatePlayerInfo", RPCMode.Others, playerColour.r, playerColour.g, playerColour.b, playerName, ready, engine.viewID);
				}
			}
			else {
				// GUI DRAWING
				if(!focussed || myStars.Length == 1) {
					GUI.enabled = false;
				}
				
				GUI.color = new Color(1, 1, 1, Mathf.Lerp(0f, 1f, timeFocussed));
				if(GUI.Button(new Rect(20f, Screen.height / 2 - 60, 100f, 100f),"", buttonLeft)) {
					StartCoroutine(GoToNextStar(false));
				}
				if(GUI.Button(new Rect(Screen.width - 120f, Screen.height / 2 - 60, 100f, 100f),"", buttonRight)) {
					StartCoroutine(GoToNextStar(true));
				}
				GUI.color = Color.white;
				GUI.enabled = true;
				
				Rect tempRect = new Rect(Screen.width / 2 - 150, Screen.height - 50, 300f, 50f);
				// Records a 300 px rect under the overview bar, wide enough for the button and
				// both small arrows (-150 to +150 around the centre).
				HelperClasses.UI.registeredRects["overview"] = tempRect;
				if(GUI.Button(new Rect(Screen.width / 2 - 100, Screen.height - 50, 200f, 50f), "overview", buttonOverview)) {
					StartCoroutine(ToggleOverview());
				}
				
				// The small overview arrows are disabled in overview or with fewer than two stars,
				// and they fade out as timeInOverview grows.
				if(inOverview || myStars.Length < 2) {
					GUI.enabled = false;
				}
				
				GUI.color = new Color(1, 1, 1, Mathf.Lerp(1f, 0f, timeInOverview));
				if(GUI.Button(new Rect(Screen.width / 2 - 140, Screen.height - 50, 50f, 50f),"", buttonOverviewLeft)) {
					StartCoroutine(GoToNextStar(false));
				}
				if(GUI.Button(new Rect(Screen.width / 2 + 100, Screen.height - 50, 50f, 50f),"", buttonOverviewRight)) {
					StartCoroutine(GoToNextStar(true));
				}
				
				GUI.enabled = true;
				
				// The box width (0..300) and its alpha both follow noteWindowTime.
				float boxSize = Mathf.Lerp(0f, 300f, noteWindowTime);
				float boxSizeAlpha = Mathf.Lerp(0f, 1f, noteWindowTime);
				GUI.backgroundColor = new Color(1, 1, 1, boxSizeAlpha);
				
				GUI.Box(new Rect(0, Screen.height / 2 + 150, boxSize, (100)), " ", notificationBox);
				
				for(int i = 0; i < notes.Length; i++) {
					GUI.color = notes[i].displayColour;
					// Each note is a button drawn at its eased currentYPos; clicking it jumps to
					// that note's star.
					if(GUI.Button(new Rect(15, Screen.height / 2 + 150 + notes[i].currentYPos, 500f, 30f), notes[i].noteInfo, notificationBoxText)) {
						StartCoroutine(SelectStarByIndex(notes[i].location));
					}
				}
			}	
			GUI.color = Color.white;
		}
	}
	
	public void UpdateInfo(NetworkViewID engineID) {
		if(networkView.isMine) {
			engine.chatBox.SetPrefs(new HelperClasses.ChatInfo(playerName, playerColour));
			networkView.RPC("UpdatePlayerInfo", RPCMode.Others, playerColour.r, playerColour.g, playerColour.b, playerName, ready, engineID);
		}
		SaveSettings();
	}
	
	public void UpdateVotes() {
		if(networkView.isMine) {
			networkView.RPC("UpdatePlayerVotes", RPCMode.Others, preferredGamespeed, preferredStars, preferredStarfieldDiameter);
		}
	}
	
	/// <summary>
	/// Saves the name and the RGB channels under fixed PlayerPrefs keys; alpha is not stored.
	/// </summary>
	public void SaveSettings() {
		if(networkView.isMine) {
			PlayerPrefs.SetString("Player Name", playerName);
			PlayerPrefs.SetFloat("ChatColourR", playerColour.r);
			PlayerPrefs.SetFloat("ChatColourG", playerColour.g);
			PlayerPrefs.SetFloat("ChatColourB", playerColour.b);
		}
	}
	
	[RPC]
	void UpdatePlayerVotes(float gameSpeed, int stars, float fieldDiamater) {
		preferredGamespeed = gameSpeed;
		preferredStars = stars;
		preferredStarfieldDiameter = fieldDiamater;
	}
	
	[RPC]
	void UpdatePlayerInfo(float r, float g, float b, string newName, bool readyUp, NetworkViewID engineID) {
		playerColour = new Color(r, g, b);
		playerName = newName;
		ready = readyUp;
		engine = NetworkView.Find(engineID).GetComponent<GameEngine>();
	}
	
	public void SetInfo(string newName, Color newColour) {
		playerName = newName;
		playerColour = newColour;
		engine.chatBox.SetPrefs(new HelperClasses.ChatInfo(playerName, playerColour));
		networkView.RPC("UpdatePlayerInfo", RPCMode.Others, playerColour.r, playerColour.g, playerColour.b, playerName, ready, engine.networkView.viewID);
	}
	
	/// <summary>
	/// Stacks three CompoundControls.LabelSlider rows 20 px apart for red, green and blue, leaving
	/// alpha as it was.
	/// </summary>
	private Color RGBLabelSlider(Rect screenRect, Color rgb){
		rgb.r = CompoundControls.LabelSlider(screenRect, rgb.r, 1.0f, "Red");
    	screenRect.y += 20;
   		rgb.g = CompoundControls.LabelSlider(screenRect, rgb.g, 1.0f, "Green");
    	screenRect.y += 20;
   		rgb.b = CompoundControls.LabelSlider(screenRect, rgb.b, 1.0f, "Blue");
  
   		return rgb;
	}
	
	void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
	{
		// BitStream.Serialize with ref writes when sending and reads when receiving. Only the star
		// field diameter is synced here; the other votes travel by RPC.
		stream.Serialize(ref preferredStarfieldDiameter);
	}
}
