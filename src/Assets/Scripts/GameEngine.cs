/*
 * Coordinates a networked match. The server keeps the authoritative player list and rebuilds every
 * peer's copy through RPCs. Fleets and stars are named in RPCs by array index, so every peer must
 * hold both arrays in the same order. Gameplay actions are broadcast to all peers and applied
 * locally by each one. In the lobby the server's BEGIN button starts the game once every player is
 * ready. After that the server's Update runs a cycle timer: it advances stars and fleets, sends a
 * heartbeat so clients do the same, and checks for victory and defeat.
 */
using UnityEngine;
using HelperClasses;

public class GameEngine : MonoBehaviour {
	public GameObject starField;
	public ChatGUI chatBox;
	private Stars starFieldScript;
	public StarRules rules;
	private StarRules votedRules;
	[HideInInspector]
	public StarField stars;
	public GameObject guiCamera;
	public VectorGui lineControl;
	public SpaceCamOrbit cam;
	private float curCycle = 0.0f;
	
	private bool focussed = false;
	public GUIStyle customStyle;
	private bool gameStarted = false;
	public NetworkViewID viewID;
	private bool voteOnSettings = false;
	private int votedFieldNum = 0;
	private float votedStarfieldSize = 0;
	private bool hasWon, hasLost = false;
	/// <summary>
	/// A fleet's position in this array is its identity in RPCs. AddFleet appends, and removals
	/// shift later fleets down.
	/// </summary>
	private Fleet[] fleets = new Fleet[0];
	
	public VectorGui GetLines(){
		return lineControl;
	}

	private Vector2 playerListScrollPos = Vector2.zero;
	private PlayerScript[] players = new PlayerScript[0];
	/// <summary>
	/// Returns 999 when the player is not in the list.
	/// </summary>
	public int GetPlayerIndex(PlayerScript input){
		for (int i = 0; i < players.Length; i++) {
			if (input == players[i]) {
				return i;
			}
		}
		return 999;
	}
	/// <summary>
	/// Appends at the end, so existing fleet indices stay valid, then gives the fleet a reference
	/// to this engine.
	/// </summary>
	public void AddFleet(Fleet newFleet){
		Fleet[] newFleets = new Fleet[fleets.Length + 1];
		for (int i = 0; i < newFleets.Length; i++) {
			if (i == fleets.Length) {
				newFleets[i] = newFleet;
			}
			else {
				newFleets[i] = fleets[i];
			}
		}
		Debug.Log ("New Fleet added to engine");
		newFleet.SetEngine (this);
		fleets = newFleets;
	}
	/// <summary>
	/// Works in two passes: compact the fleets that are kept while counting matches, then trim the
	/// array. For example, removing A from [A,B,A,C] gives [B,C,null,null] with a count of 2, which
	/// is trimmed to [B,C].
	/// </summary>
	public void RemoveFleet(Fleet removed){
		Fleet[] newFleets = new Fleet[fleets.Length];
		int removedFleets = 0;
		for (int i = 0; i < fleets.Length; i++) {
			if (fleets[i] == removed){
				removedFleets += 1;
			}
			else {
				newFleets[i - removedFleets] = fleets[i];
			}
		}
		fleets = newFleets;
		newFleets = new Fleet[fleets.Length - removedFleets];
		for (int i = 0; i < newFleets.Length; i++) {
			newFleets[i] = fleets[i];
		}
		fleets = newFleets;

	}
	/// <summary>
	/// Sends one NetLand per matching slot, so a fleet listed twice lands twice.
	/// </summary>
	public void LandFleet(Fleet fleetToLand){
		for (int i = 0; i < fleets.Length; i++) {
			if (fleets[i] == fleetToLand) {
				networkView.RPC ("NetLand", RPCMode.All, new object[]{i});
			}
		}
	}
	[RPC]
	private void NetLand(int fleetIndex){
		fleets [fleetIndex].LandHere ();
	}
	public void MergeFleets(Fleet keep, Fleet mergeIn){
		networkView.RPC ("NetMerge", RPCMode.All, new object[]{FleetToIndex(keep), FleetToIndex(mergeIn)});
	}
	[RPC]
	private void NetMerge(int keepIndex, int mergeIndex){
		fleets [keepIndex].Merge (fleets [mergeIndex]);
	}
	/// <summary>
	/// Clients ask the server to register the player by view ID; on the server the registration
	/// runs directly.
	/// </summary>
	public void AddPlayer(GameObject newPlayer){
		NetworkViewID newID = newPlayer.networkView.viewID;
		if (Network.isServer) {
			AddPlayerServer (newID);
		}
		else {
			networkView.RPC ("AddPlayerServer", RPCMode.Server, new object[]{newID});
		}
		
	}
	//Begin RPC things
	public void RemovePlayer(NetworkPlayer leavingPlayer){
		// Only the server rebuilds the list. Players after the leaver move down one slot: from
		// [P0,P1,P2] with P1 leaving, P0 stays at 0, P1 is killed, and P2 becomes 1.
		if (Network.isServer) {
			PlayerScript[] newPlayers = new PlayerScript[players.Length - 1];
			// Sent before the SetPlayerAtIndex calls because it replaces the receivers' array with
			// empty slots, which those calls then fill.
			networkView.RPC ("SetNumPlayers", RPCMode.Others, new object[]{newPlayers.Length});
			bool players_shifted = false;
			for (int i = 0; i < players.Length; i++) {
				if (players[i].networkView.owner == leavingPlayer){
					players_shifted = true;
					players[i].KillPlayer();
				}
				else {
					if (players_shifted) {
						newPlayers[i - 1] = players[i];
					}
					else {
						newPlayers[i] = players[i];
					}
					networkView.RPC ("SetPlayerAtIndex", RPCMode.Others, new object[]{players[i].networkView.viewID, players_shifted ? i - 1 : i});
				}
			}
			// Every peer refreshes its players once the new list is complete.
			networkView.RPC ("UpdateAllPlayers", RPCMode.All, new object[]{});
			players = newPlayers;
		}
	}
	[RPC]
	private void AddPlayerServer(NetworkViewID id){
		Debug.Log ("Adding a player");
		Debug.Log (id.owner);
		// Looks up the object for this view ID on this peer and takes its PlayerScript.
		PlayerScript newPlayer = NetworkView.Find(id).GetComponent<PlayerScript>();
		Debug.Log ("New player owned by " + newPlayer.networkView.owner);
		PlayerScript[] newPlayers = new PlayerScript[players.Length + 1];
		networkView.RPC ("SetNumPlayers", RPCMode.Others, new object[]{newPlayers.Length});
		for (int i = 0; i < newPlayers.Length; i++) {
			if (i == newPlayers.Length - 1) {
				newPlayers[i] = newPlayer;
				// The newcomer always takes the last slot, and its playerNumber matches that
				// index.
				newPlayer.playerNumber = i;
				Debug.Log ("Adding Player number " + i);
			}
			else {
				newPlayers[i] = players[i];
			}
			// Every slot is resent, not only the new one, because SetNumPlayers has just emptied
			// the array on the other peers.
			networkView.RPC ("SetPlayerAtIndex", RPCMode.Others, new object[]{newPlayers[i].networkView.viewID, i});
		}
		networkView.RPC ("UpdateAllPlayers", RPCMode.All, new object[]{});
		players = newPlayers;
	}
	
	[RPC]
	private void UpdateAllPlayers(){
		for (int i = 0; i < players.Length; i++) {
			// Each player receives this engine's network view ID.
			players[i].UpdateInfo(networkView.viewID);
			players[i].UpdateVotes();
		}
	}
	
	[RPC]
	private void SetNumPlayers(int num){
		players = new PlayerScript[num];
		Debug.Log ("There are now " + num + " players.");
	}
	
	[RPC]
	private void SetPlayerAtIndex(NetworkViewID id, int index){
		PlayerScript setting = NetworkView.Find (id).GetComponent <PlayerScript>();
		setting.playerNumber = index;
		players [index] = setting;
		Debug.Log ("There is now a player at index " + index + ".");
		Debug.Log ("The player's number is " + setting.playerNumber + ".");
	}
	//End RPC things
	
	public Color GetPlayerColour(int playerIndex){
		return players [playerIndex].playerColour;
	}
	
	/// <summary>
	/// Returns 9999 when the fleet is not in the list.
	/// </summary>
	public int FleetToIndex(Fleet thisFleet){
		for (int i = 0; i < fleets.Length; i++) {
			if (fleets[i] == thisFleet) {
				return i;
			}
		}
		return 9999;
	}
	//integers get sent for speed
	//star indices get sent for destinations
	public void SetFleetOrders(Fleet fleetToSet, FleetItinerary deconstructThis){
		int fleetIndex = FleetToIndex(fleetToSet);
		int[] destinations = deconstructThis.GetIntArray ();
		// The count goes first so the receiving fleet can prepare for that many entries. Then one
		// RPC per destination carries its position in the itinerary and its star index, so a
		// three-star route costs four RPCs.
		networkView.RPC ("NetSetDestinationNum", RPCMode.All, new object[]{fleetIndex, destinations.Length});
		for (int i = 0; i < destinations.Length; i++) {
			networkView.RPC ("NetSetDestination", RPCMode.All, new object[]{fleetIndex, i, destinations[i]});
		}
	}
	[RPC]
	private void NetSetDestinationNum(int fleet, int num){
		Debug.Log (fleets.Length);
		fleets [fleet].SetRecieving (num);
	}
	[RPC]
	private void NetSetDestination(int fleet, int destIndex, int starIndex){
		fleets[fleet].SetIndexN(destIndex, starIndex);
	}
	public void AddToPlanetProduction(int index, BuildingType building){
		networkView.RPC ("NetProduction", RPCMode.All, new object[]{index, (int)building});
	}
	[RPC]
	private void NetProduction(int index, int building){
		stars.GetStarAtIndex (index).AddToProductionQueue((BuildingType)building);
	}
	public void CancelCurrent(int index){
		// Cancelling the current build is cancelling at queue position 0.
		networkView.RPC ("NetCancel", RPCMode.All, new object[]{index, 0});
	}

	public void CancelAtIndex(int index, int cancel){
		networkView.RPC ("NetCancel", RPCMode.All, new object[]{index, cancel});
	}
	
	[RPC]
	private void NetCancel(int starIndex, int buildingIndex){
		stars.GetStarAtIndex (starIndex).CancelProductionAtIndex(buildingIndex);
	}
	
	public void LaunchShips(int index, float ships){
		networkView.RPC ("NetLaunch", RPCMode.All, new object[]{index, ships});
	}
	
	[RPC]
	private void NetLaunch(int starIndex, float ships){
		stars.GetStarAtIndex (starIndex).LaunchFleet (ships);
	}
	
	/// <summary>
	/// Only moves the local camera; nothing is sent to other peers.
	/// </summary>
	public void SetPos(int index){
		cam.SetPos (stars.GetStarAtIndex (index).transform.position);
	}
	
	public void Capture(int index, int ownerIndex){
		networkView.RPC ("NetCap", RPCMode.All, new object[]{index, ownerIndex});
	}

	[RPC]
	private void NetCap(int index, int ownerIndex){
		stars.GetStarAtIndex (index).Capture (players [ownerIndex]);
		Debug.Log ("Captured by player " + ownerIndex);

	}
	// Use this for initialization
	void Start () {
		// Takes its own copy of the inspector rules.
		votedRules = new StarRules (rules);
		CheckAttachments ();
		starFieldScript = starField.GetComponent <Stars>();
		lineControl = guiCamera.GetComponent <VectorGui>();
		// Caches the view ID that UpdateAllPlayers passes to each player.
		viewID = networkView.viewID;
	}
	void OnServerInitialized(){
	}
	void SetupStarfield(){
		// Every peer applies rules first. Only the server generates the field; the others then
		// fetch it through RetrieveStars.
		networkView.RPC ("SetStarRules", RPCMode.All);
		if (Network.isServer) {
			stars = starFieldScript.GenerateStarField ();
			networkView.RPC ("RetrieveStars", RPCMode.Others);
		}
	}
	
	[RPC]
	private void SetStarRules(){
		// No values are sent, so each peer applies its own rules field.
		starFieldScript.SetRules (rules);
	}
	
	[RPC]
	private void RetrieveStars(){
		Debug.Log ("Retrieving stars");
		stars = starFieldScript.RetrieveStars ();
	}

	[RPC]
	private void HeartbeatUpdate(){
		// A heartbeat that arrives before this peer has a star field still advances the fleets.
		if (stars != null) {
			stars.CycleUpdate();
		}
		for (int f = 0; f < fleets.Length; f++) {
			fleets[f].CycleUpdate();
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Only the server measures time, so clients advance a cycle only when a heartbeat arrives.
		// If the field is not ready yet, the timer still resets.
		if (Network.isServer) {
			curCycle += Time.deltaTime;
			if (curCycle >= rules.cycleTime) {
				if (stars != null) {
					stars.CycleUpdate ();
					for (int f = 0; f < fleets.Length; f++) {
						fleets[f].CycleUpdate ();
					}
					networkView.RPC ("HeartbeatUpdate", RPCMode.Others);
					foreach (PlayerScript player in players) {
						// The float cast avoids integer division. For example, 30 of 50 stars
						// gives 0.6, which wins when victoryPercentage is 0.6.
						if (player.GetOwnedStars () / (float)rules.numInField >= rules.victoryPercentage){
							DeclareVictory (player);
						}
						if (player.GetOwnedStars () == 0) {
							DeclareDefeat (player);
						}
					}
				}
				curCycle = 0;
			}
		}
	}
	
	private void RequestGameStart(){
		// Every player must be ready; with no players at all, begin stays true.
		bool begin = true;
		for (int i = 0; i < players.Length; i++) {
			if (!players[i].GetReady()){
				begin = false;
			}
		}
		if (begin) {
			SetupStarfield ();
			networkView.RPC ("StartGame", RPCMode.All);
			for (int i = 0; i < players.Length; i++) {
				players[i].Begin ();
				// Player i captures star i, which is then made its homeworld. This requires the
				// field to hold at least as many stars as there are players.
				Capture(i, i);
				networkView.RPC ("ForceHomeworld", RPCMode.All, new object[]{i});
			}
		}
	}
	
	[RPC]
	private void ForceHomeworld(int index){
		stars.GetStarAtIndex (index).ForceHomeworld ();
	}
	[RPC]
	private void StartGame(){
		gameStarted = true;
		chatBox.LeaveLobby ();
		cam.Begin ();
	}
	//checks that we have all the appropriate scripts attached to the game object
	private void CheckAttachments(){
		if (starField.GetComponent <Stars>() == null){
			Debug.LogError("Starfield is NULL!!!! Check the script attachments.");
		}
		if (guiCamera.GetComponent <VectorGui>() == null){
			Debug.LogError("GUI script is NULL!!!! Check the script attachments.");
		}
	}
	/// <summary>
	/// Each player still in the game gets its result once and is marked out. The server's own
	/// player is told by a direct call; others get a targeted RPC.
	/// </summary>
	private void DeclareVictory(PlayerScript winner){
		foreach (PlayerScript player in players) {
			if (!player.stillIn){
				continue;
			}
			if (player != winner) {
				if (player.networkView.owner == Network.player) {
					YouLose ();
				}
				else {
					networkView.RPC ("YouLose", player.networkView.owner);
				}
				player.stillIn = false;
			}
			else {
				if (player.networkView.owner == Network.player) {
					YouWin ();
				}
				else {
					networkView.RPC ("YouWin", player.networkView.owner);
				}
				player.stillIn = false;
			}
		}
	}
	/// <summary>
	/// Handles the server's own player directly and others through a targeted RPC, then marks the
	/// loser out.
	/// </summary>
	private void DeclareDefeat(PlayerScript loser){
		if (loser.networkView.owner == Network.player) {
			YouLose ();
		}
		else {
			networkView.RPC("YouLose", loser.networkView.owner);
		}
		loser.stillIn = false;
	}
	[RPC]
	private void YouWin(){
		hasWon = true;
	}
	[RPC]
	private void YouLose(){
		hasLost = true;
	}
	
	/// <summary>
	/// Any disconnection from the server returns to scene 0.
	/// </summary>
	void OnDisconnectedFromServer(NetworkDisconnection info){
		Application.LoadLevel (0);
	}
	
	void OnGUI () {
		if (Network.peerType != NetworkPeerType.Disconnected && !gameStarted) {
			// Only the server sees BEGIN, so only it can start the game.
			if (Network.isServer && GUI.Button (new Rect (Screen.width-170, Screen.height-50, 150, 40), "BEGIN")){
				RequestGameStart();
			}
			GUI.Box (new Rect (20, 20, Screen.width / 5 - 40, Screen.height / 4 - 40), string.Empty);
			playerListScrollPos = GUI.BeginScrollView (new Rect (20, 20, Screen.width / 5 - 40, Screen.height / 4 - 40), playerListScrollPos, new Rect (0, 0, Screen.width / 5 - 40, players.Length * 30));
			for (int i = 0; i < players.Length; i++) {
				GUI.color = players[i].playerColour;
				GUI.Label (new Rect (10, 10 + i * 30, Screen.width/5 - 60, 30), players[i].playerName);
				GUI.color = new Color(1,1,0,1);
				// The toggle only displays readiness; its return value is ignored.
				GUI.Toggle (new Rect(Screen.width/5 - 65, 15 + i * 30, 20, 20), players[i].GetReady(), string.Empty);
			}
			GUI.EndScrollView ();
			GUI.color = new Color(1,1,1,1);
		}
		if (hasWon || hasLost) {
			GUI.Box (new Rect (Screen.width / 3, Screen.height / 3, Screen.width / 3, Screen.height / 3), string.Empty);
			if (hasWon) {
				GUI.Label (new Rect (Screen.width/3, Screen.height/3, Screen.width/3, Screen.height/3), "YOU WIN");
			}
			else {
				GUI.Label (new Rect (Screen.width / 3, Screen.height / 3, Screen.width / 3, Screen.height / 3), "YOU LOSE");
			}
			if (GUI.Button (new Rect (Screen.width / 5 * 2, Screen.height / 5 * 2, Screen.width / 5, Screen.height / 5), "MAIN MENU")) {
				Network.Disconnect ();
				Application.LoadLevel (0);
			}
		}
	}

	/// <summary>
	/// Shows one slider per player at the same spot. Only the local player's slider can be dragged;
	/// the others are drawn disabled. Returns the mean preferredStarfieldDiameter, so votes of 100
	/// and 200 give 150. With no players, the float division gives NaN.
	/// </summary>
	private float VoteSlider(Rect screenRect, string sliderName, float minvalue, float maxvalue){
		float averageVote = 0;
		GUI.Label(screenRect, sliderName);
		screenRect.x += screenRect.width;
		for (int i = 0; i < players.Length; i++) {
			GUI.color = players[i].playerColour;
			if (players[i].networkView.isMine ){
				GUI.enabled = true;
				players[i].preferredStarfieldDiameter = GUI.HorizontalSlider(screenRect, players[i].preferredStarfieldDiameter, minvalue, maxvalue);
			}
			else {
				GUI.enabled = false;
				GUI.HorizontalSlider (screenRect, players[i].preferredStarfieldDiameter, minvalue, maxvalue, customStyle, GUI.skin.horizontalSliderThumb);
				GUI.enabled = true;
			}
			averageVote += players[i].preferredStarfieldDiameter;
		}
		averageVote /= players.Length;
		return averageVote;
	}

	/// <summary>
	/// The slider is shifted right even when the label is hidden, so a column of sliders stays
	/// aligned.
	/// </summary>
	private float LabelSlider(bool displayLabel, Rect screenRect, float sliderValue, float sliderMaxValue, string labelText, GUIStyle slider, GUIStyle thumb){
		if (displayLabel) {
			GUI.Label(screenRect, labelText);
		}
		screenRect.x += screenRect.width;
		sliderValue = GUI.HorizontalSlider(screenRect, sliderValue, 0, sliderMaxValue, slider, thumb);
		return sliderValue;
	}
}
