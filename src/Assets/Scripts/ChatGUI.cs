/*
 * Networked chat box. Each sent line is broadcast by RPC to every peer, including the sender, and
 * stored in a buffer of at most 10 messages with the newest first. Every message lives 20 seconds
 * and fades out over its last 10. OnGUI uses one of two layouts. In the lobby the entry field is
 * always shown. After LeaveLobby, the chat key opens the field on its first press and sends on its
 * second.
 */
using UnityEngine;

public class ChatGUI : MonoBehaviour {
	/// <summary>
	/// PlayerName stays null until SetPrefs runs, and the string concatenation in InitChat then
	/// treats it as empty.
	/// </summary>
	private string PlayerName, newChat = string.Empty;
	private Color chatColour = new Color(1,1,1,1);
	private bool entering = false, inLobby = true;
	public class ChatMessage {
		public string message = string.Empty;
		/// <summary>
		/// Remaining lifetime in seconds. Update counts it down, OnGUI fades the message once it
		/// drops below 10, and it is removed at 0.
		/// </summary>
		public float time = 20f;
		public Color colour = new Color(1,1,1,1);
	}
	private ChatMessage[] ChatBuffer = new ChatMessage[0];
	public GUIStyle ChatFont;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// In the lobby the field is always visible, so the key sends at once. In game, the first
		// press only opens the field.
		if (Input.GetButtonDown ("chat")) {
			if (inLobby) {
				 InitChat ();
			}
			else {
				if (entering) {
					InitChat ();
				}
				else {
					entering = true;
				}
			}
		}

		// Losing the connection closes the in-game entry field.
		if (Network.peerType == NetworkPeerType.Disconnected) {
			entering = false;
		}
		// New messages go in at index 0 and all share one lifetime, so the oldest, and first to
		// expire, sit at the end.
		for (int i = 0; i < ChatBuffer.Length; i++) {
			ChatBuffer[i].time -= Time.deltaTime;
			if (ChatBuffer[i].time <= 0) {
				RemoveElements (i);
			}
		}
	}
	private Vector2 lobbyChatWindowLoc = Vector2.zero;
	public void LeaveLobby() {
		inLobby = false;
	}
	public void SetPrefs(HelperClasses.ChatInfo info) {
		PlayerName = info.name;
		chatColour = info.colour;
	}
	private void InitChat() {
		entering = false;
		if (newChat != string.Empty) {
			// RPCMode.All makes the sender's own message arrive through SendChat as well. The
			// colour travels as three floats, so SendChat rebuilds it with full alpha.
			networkView.RPC ("SendChat", RPCMode.All, new object[]{ (PlayerName + ": " + newChat), chatColour.r, chatColour.g, chatColour.b});
			newChat = string.Empty;
		}
	}
	[RPC]
	private void SendChat(string message, float r, float g, float b ) {
		ChatMessage temp = new ChatMessage ();
		temp.message = message;
		temp.colour = new Color (r, g, b);
		AddElements (temp);
	}
	/// <summary>
	/// The buffer grows by one until it holds 10. After that it keeps its length and the shift
	/// drops the oldest entry: with 10 messages, the new one takes slot 0, old slots 0 to 8 move to
	/// 1 to 9, and old slot 9 is discarded.
	/// </summary>
	private void AddElements(ChatMessage newMessage){
		ChatMessage[] newBuffer;
		if (ChatBuffer.Length < 10) {
			newBuffer = new ChatMessage[ChatBuffer.Length + 1];	
		}
		else {
			newBuffer = new ChatMessage[ChatBuffer.Length];
		}
		for (int i = 0; i < newBuffer.Length; i++) {
			if (i == 0) {
				newBuffer[i] = newMessage;
			}
			else {
				newBuffer[i] = ChatBuffer[i-1];
			}

		}
		ChatBuffer = newBuffer;
	}
	/// <summary>
	/// Copies every entry except the one at index and closes the gap, so later entries move down
	/// one slot. The buffer must hold at least one message.
	/// </summary>
	private void RemoveElements(int index){
		ChatMessage[] newBuffer = new ChatMessage[ChatBuffer.Length - 1];
		for (int i = 0; i < newBuffer.Length; i++) {
			if (i < index){
				newBuffer[i] = ChatBuffer[i];
			}
			else {
				newBuffer[i] = ChatBuffer[i + 1];	
			}
			
		}
		ChatBuffer = newBuffer;
	}
	void OnGUI(){
		if (inLobby && Network.peerType != NetworkPeerType.Disconnected) {
			GUI.Box (new Rect (Screen.width/2, 15, Screen.width/2 - 15, Screen.height/3), string.Empty);
			// The scroll content is 30 pixels tall per message, matching the label spacing below.
			lobbyChatWindowLoc = GUI.BeginScrollView (new Rect (Screen.width/2, 15, Screen.width/2 - 15, Screen.height/3), lobbyChatWindowLoc, new Rect (0, 0, Screen.width/2 - 50, 30 * ChatBuffer.Length));
			for (int i = 0; i < ChatBuffer.Length; i++) {
				if (ChatBuffer[i].time < 10) {
					// Alpha equals the remaining time over 10, so a message with 5 seconds left is
					// drawn at half opacity.
					GUI.color = new Color (ChatBuffer[i].colour.r, ChatBuffer[i].colour.g, ChatBuffer[i].colour.b, ChatBuffer[i].time / 10);
				}
				else {
					GUI.color = ChatBuffer[i].colour;
				}
				// In the lobby the newest message sits at the bottom of the box and older ones
				// stack upward, 30 pixels apart.
				GUI.Label (new Rect (10, Screen.height/3 - 30 - i * 30, Screen.width / 2 - 30,30), ChatBuffer[i].message, ChatFont);
				GUI.color = new Color(1,1,1,1);
			}
			GUI.EndScrollView ();
			GUI.BeginGroup (new Rect (Screen.width - 515, Screen.height / 3 + 40, 500, 80));
			GUI.Box (new Rect (10, 20, 400, 40), string.Empty);
			GUI.SetNextControlName ("ChatField");
			newChat = GUI.TextField (new Rect (10, 20, 400, 40), newChat, ChatFont);
			if (GUI.Button (new Rect (420, 30, 60, 30), "Send")) {
				InitChat ();
			}
			GUI.EndGroup ();
		}
		else {
			if (entering) {
				GUI.BeginGroup (new Rect (Screen.width / 2 - 250, Screen.height / 2 + 70, 500, 80));
				GUI.Box (new Rect (10, 20, 400, 40), string.Empty);
				GUI.SetNextControlName ("ChatField");
				newChat = GUI.TextField (new Rect (10, 20, 400, 40), newChat, ChatFont);
				if (GUI.Button (new Rect (420, 30, 60, 30), "Send")) {
					InitChat ();
				}
				// Focus is reasserted every GUI pass so typing keeps going to the field while it
				// is open.
				GUI.FocusControl("ChatField");
				GUI.EndGroup ();
			}
			for (int i = 0; i < ChatBuffer.Length; i++) {
				if (ChatBuffer[i].time < 10) {
					GUI.color = new Color (ChatBuffer[i].colour.r, ChatBuffer[i].colour.g, ChatBuffer[i].colour.b, ChatBuffer[i].time / 10);
				}
				else {
					GUI.color = ChatBuffer[i].colour;
				}
				// In game the newest message is at the top, 160 pixels down, and older ones follow
				// below at the right of the screen.
				GUI.Label (new Rect (Screen.width - 1010, 160 + i * 30, 1000, 30), ChatBuffer[i].message, ChatFont);
				GUI.color = new Color(1,1,1,1);
			}
		}
	}
}
