/*
 * While disconnected, shows the title screen with Host and Join controls and starts Unity
 * networking as a server or a client. Both paths end in the same setup once the network reports
 * success: the player object is instantiated over the network, given the engine, the stored name
 * and the chat colour, and added to the engine. Players who disconnect are removed from the
 * engine.
 */
using UnityEngine;

public class NetworkControl : MonoBehaviour {

	bool serverUp = false;
	public GameObject Player;
	public string IPString = "203.0.113.34";
	ConnectionTesterStatus connectiontest;
	bool connected;

	public GameEngine engine;

	public Texture2D logoTex;

	string PlayerName = "Player (lol)";
	Color chatColour = new Color(1,1,1,1);

	// Use this for initialization
	void Start () {
		string name = PlayerPrefs.GetString("Player Name");
		// A missing float preference reads as 0, so an all-zero colour is replaced by white below,
		// and a stored black cannot be told apart from no setting.
		chatColour.r = PlayerPrefs.GetFloat("ChatColourR");
		chatColour.g = PlayerPrefs.GetFloat("ChatColourG");
		chatColour.b = PlayerPrefs.GetFloat("ChatColourB");

		if (name != string.Empty)
		PlayerName = name;
		if (chatColour.r == 0 && chatColour.g == 0 && chatColour.b == 0)
		chatColour = Color.white;
	}
	
	void StartServer()
	{
		// Up to 32 connections on port 25000 without NAT punchthrough, and serverUp is set only in
		// OnServerInitialized.
		if (!serverUp)
			Network.InitializeServer(32, 25000, false);
	}
	
	void OnPlayerConnected(NetworkPlayer player)
	{
		Debug.Log("Player connected from " + player.ipAddress + ":" + player.port);
	}

	void OnServerInitialized()
	{
		Debug.Log ("Starting a Server");
		serverUp = true;
		GameObject me = (GameObject) Network.Instantiate(Player, Vector3.zero, Quaternion.identity, 0);
		me.GetComponent<PlayerScript>().SetEngine(engine);
		me.GetComponent<PlayerScript>().SetInfo(PlayerName, chatColour);
		engine.AddPlayer(me);
	}
	void OnPlayerDisconnected(NetworkPlayer player)
	{
		Debug.Log("Clean up after player " + player);
		
		engine.RemovePlayer(player);
	}
	/// <summary>
	/// True means either the client is already connected or Connect raised no immediate error. The
	/// real outcome arrives later through OnConnectedToServer or OnFailedToConnect.
	/// </summary>
	public bool ConnectClient(string ipAdd)
	{
		if (!connected)
		{
			NetworkConnectionError connectionerror = Network.Connect(ipAdd, 25000);
			
			if (connectionerror == NetworkConnectionError.NoError
			    )
			{
				return true;
				
			}
			return false;
		}
		return true;


	}
	void OnFailedToConnect(NetworkConnectionError error)
	{
		Debug.Log("Could not connect to server: " + error);
	}

	void OnConnectedToServer()
	{
		Debug.Log ("Connected to server");
		// connected is set only here, and after that ConnectClient returns true without connecting
		// again.
		connected = true;
		GameObject me = (GameObject) Network.Instantiate(Player, Vector3.zero, Quaternion.identity, 0);
		me.GetComponent<PlayerScript>().SetEngine(engine);
		me.GetComponent<PlayerScript>().SetInfo(PlayerName, chatColour);
		engine.AddPlayer(me);
	}

	void OnGUI()
	{
		if (Network.peerType == NetworkPeerType.Disconnected)
		{
			GUI.Label(new Rect(Screen.width/2 - 400, Screen.height/2 - 200, 800, 400), logoTex);
			if (GUI.Button(new Rect(Screen.width/2 - 50, Screen.height/2 + 150, 100, 40), "Host"))
			{
				StartServer();
			}
			GUI.Label(new Rect(Screen.width/2 - 50, Screen.height/2 + 200, 100, 20), "Connect to IP...");
			IPString = GUI.TextField(new Rect(Screen.width/2 - 50, Screen.height/2 + 230, 100, 30), IPString);
			if (GUI.Button(new Rect((Screen.width/2) - 50, Screen.height/2 + 270, 100, 40), "Join"))
			{
				ConnectClient (IPString);
			}
		}
	}
}
