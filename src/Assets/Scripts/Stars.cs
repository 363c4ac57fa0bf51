using UnityEngine;
using HelperClasses;

public class Stars : MonoBehaviour {
	public GameObject fakeStar; //star prefab for creating the fake stars
	private StarRules rules;
	private GameObject starParent;
	public GameObject realStar;
	private Transform[] starTransforms;
	private StarField field; //singular stars in a field :D
	public GameObject guiCamera; //so we can get our lines
	private VectorGui lineControl;
	private StarNames nameGen = new StarNames();
	private Connection[] fakeConnections; //needed for the RPC call. sigh

	public int numInFakeField = 2000;
	public float fakeFieldRadius = 1000f;
	public string fakeFieldName = "FakeStars";
	public string realFieldName = "RealStars";

	// Use this for initialization
	void Start () {
		lineControl = guiCamera.GetComponent<VectorGui>();
		MakeFakeField ();
	}

	public void SetRules(StarRules newRules){
		rules = newRules;
	}
	
	/// <summary>
	/// These stars are local decoration only. They are never networked or connected.
	/// </summary>
	void MakeFakeField () {
		//makes a ton of stars too far inside the sphere to be
		//meaningful, but necessary to flesh out the GUI.
		GameObject folder = new GameObject(fakeFieldName);
		for (int i = 0; i < numInFakeField; i++){
			Vector3 aPoint = (Random.insideUnitSphere*fakeFieldRadius);
			Quaternion aQuat = Random.rotation;
			GameObject aStar = Instantiate(fakeStar, aPoint, aQuat) as GameObject;
			aStar.transform.parent = folder.transform;
		}
	}

	public StarField GenerateStarField () { //WE GOT STARS, THIS IS WHERE WE PUTCHA GOOD FRIENDS!!!
		starParent = new GameObject(realFieldName);
		starTransforms = new Transform[rules.numInField];
		// This is sent first so clients allocate starTransforms before any CreateNetStar arrives.
		// Stars outside its size are ignored.
		networkView.RPC("CreateNetField", RPCMode.Others, realFieldName, rules.numInField);
		//start making star objects
		for (int i = 0; i < rules.numInField; i++) {
			Vector3 aPoint = (Random.insideUnitSphere * rules.fieldRadius);
			Quaternion aQuat = Random.rotation;
			GameObject aStar = Instantiate(realStar, aPoint, aQuat) as GameObject;
			aStar.transform.parent = starParent.transform;
			starTransforms[i] = aStar.transform;
			//create a void connections. This will allow all stars to access connections from any other star
			//server-side, which is preferable. The rules will tell them where to look.
			Connection[] voidConnections = new Connection[rules.maxConnections];
			for (int c = 0; c < voidConnections.Length; c++) {
				voidConnections[c] = new Connection();
			}
			aStar.GetComponent<StarScript>().SetRules(rules);
			aStar.GetComponent<StarScript>().SetVoidConnections(voidConnections);
			aStar.GetComponent<StarScript>().SetLineControl(lineControl);
			networkView.RPC("CreateNetStar", RPCMode.Others, aStar.networkView.viewID, aPoint, aQuat, i);
			
		}
		// Connections are planned only after every star exists, because addConnections searches
		// the whole field.
		field = new StarField(starTransforms);
		//have to do this after starfield is properly populated.
		ConnectionsInfo[] allPlannedConnections = new ConnectionsInfo[starTransforms.Length];
		
		for (int d = 0; d < starTransforms.Length; d++) {
			string aStarName = nameGen.GetUnusedName();
			//get connections for the star
			allPlannedConnections[d] = starTransforms[d].GetComponent<StarScript>().addConnections(
				field, 
				rules.maxConnections, 
				d, //we waste some if we only get back rating when index was gonna be there anyway
				rules.maxConnectionDistance,
				aStarName);

		}
		for (int z = 0; z < starTransforms.Length; z ++) {
			// Transforms cannot be sent over RPC, so each link is sent as a star index that
			// clients resolve through their own starTransforms.
			int[] indexArray = new int[allPlannedConnections[z].connections.Length];
			// The sequence PrepFaking, then PopulateFake, then FakeConnections shares one client
			// buffer per star, so it relies on the calls arriving in the order sent.
			networkView.RPC("PrepFaking", RPCMode.Others, indexArray.Length);
			for (int e = 0; e < indexArray.Length; e++) {
				indexArray [e] = allPlannedConnections [z].connections [e].GetTarget ().GetComponent<StarScript> ().GetIndex ();
				networkView.RPC("PopulateFake", RPCMode.Others, e, indexArray[e]);
			}
			networkView.RPC("FakeConnections", RPCMode.Others, allPlannedConnections[z].index, allPlannedConnections[z].rating, allPlannedConnections[z].classnumber, allPlannedConnections[z].starName);
		}
		return(field);
	}

	[RPC]
	void PrepFaking (int length) {
		if (length < 0) {
			return;
		}
		// A new array is allocated per star, so stars already given a buffer keep their own.
		fakeConnections = new Connection[length];
	}

	[RPC]
	void PopulateFake (int conIndex, int starIndex) {
		if (fakeConnections == null || conIndex < 0 || conIndex >= fakeConnections.Length) {
			return;
		}
		if (starTransforms == null || starIndex < 0 || starIndex >= starTransforms.Length) {
			return;
		}
		fakeConnections [conIndex] = new Connection (starTransforms [starIndex]);
	}

	[RPC]
	void FakeConnections (int index, float rating, int classification, string starName) {
		if (starTransforms == null || index < 0 || index >= starTransforms.Length) {
			return;
		}
		Debug.Log ("Making a fake set of connections for star number " + index);
		// The buffer array itself is handed over. The next PrepFaking replaces the field rather
		// than overwriting this array.
		starTransforms [index].GetComponent<StarScript> ().FakeAddConnections (fakeConnections, rating, classification, index, starName);
	}

	[RPC]
	void CreateNetField (string name, int size) {
		if (size < 0) {
			return;
		}
		starParent = new GameObject (name);
		starTransforms = new Transform[size];
		Debug.Log ("Making transform field of size " + size);
		field = new StarField (starTransforms);
	}

	[RPC]
	void CreateNetStar (NetworkViewID id, Vector3 location, Quaternion rotation, int index) {
		//We don't really need to create the Connections, they can get those by indexing
		//into the transform field. Thus we need an RPC that propagates the location,
		//rotation and the index.
		//the index will auto-update because both the Connections script and the starField
		//class use objects instead of value types.
		if (starTransforms == null || index < 0 || index >= starTransforms.Length) {
			return;
		}
		Debug.Log ("Creating star number " + index);
		GameObject aStar = Instantiate (realStar, location, rotation) as GameObject;
		aStar.transform.parent = starParent.transform;
		starTransforms [index] = aStar.transform;
		// Setting the view ID binds this client copy to the server's star for later RPCs.
		aStar.networkView.viewID = id;
		aStar.GetComponent<StarScript> ().SetRules (rules);
		aStar.GetComponent<StarScript> ().SetLineControl (lineControl);
	}
	
	public StarField RetrieveStars () {
		return (field);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
