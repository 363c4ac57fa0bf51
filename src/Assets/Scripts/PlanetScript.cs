using UnityEngine;

public class PlanetScript : MonoBehaviour {
	//some variables for the trailing visual effect on planets
	LineRenderer planetTrail;
	public GameObject trailObject;
	float existTime;
	bool fadingIn, fadingOut;
	bool crossFading;
	Color trailColour = Color.white;
	//planet's actual transform
	public GameObject planet;
	public GameObject trackingObject;

	HelperClasses.StarInfo information;
	//a bunch of visual variables dictating this planet's appearance
	//these depend on what class a planet is, what is built on it and whether it is being terraformed
	public Color[] classColours = new Color[5];
	public Texture2D[] classTextures = new Texture2D[5];
	public GameObject[] buildings = new GameObject[4];

	//set up the appearance of this planet
	void Start () {
		planetTrail = trailObject.GetComponent<LineRenderer>();
		planetTrail.SetVertexCount(100);
		for (int i = 0; i<100; i++){
			// Vertices are spaced 2π/100 apart (3.6 degrees) on a radius-7 circle in the XZ plane
			// around this object.
			float angle = (Mathf.PI * 2 / 100) * i;
			Vector3 pos = new Vector3(Mathf.Cos (angle) * 7, 0, Mathf.Sin (angle) * 7);
			if (i == 0){
				// Vertex 0 is placed at one degree (π/180) instead of at zero degrees.
				angle = (Mathf.PI)/180;
				pos = new Vector3(Mathf.Cos (angle) * 7, 0, Mathf.Sin (angle) * 7);
				planetTrail.SetPosition(i, pos);
			}
			planetTrail.SetPosition(i, pos);
		}
	}
	//a function that calculates the colour of the terraforming visuals
	//it continually gets one class higher in colour until it is fully terraformed
	Color TerraformCol (HelperClasses.PlanetClass classification, float amountTerraformed){
		// If classification+1 matches no case in LineColour, the target colour is white.
		return Color.Lerp (LineColour (classification), LineColour(classification+1),amountTerraformed);
	}

	void TerraformStart(HelperClasses.PlanetClass classification, bool starting){
		if (starting){
			//if terraforming is starting then cross fade the two textures
			planet.renderer.material.SetTexture("_MainTex",SurfaceTexture(classification));
			// The texture for the next class up; this is null when classification+1 matches no
			// case in SurfaceTexture.
			planet.renderer.material.SetTexture("_TexMat2",SurfaceTexture(classification+1));
			crossFading = true;
		}
		else{
			//if fading is already over make sure the textures are set correctly
			planet.renderer.material.SetTexture("_MainTex",SurfaceTexture(classification));
			crossFading = false;
		}
		//either way reset the blending of the shader
		planet.renderer.material.SetFloat("_Blend", 0.0f);
	}
	void TerraformTex(HelperClasses.PlanetClass classification, float amountTerraformed){
		//make sure the amount terraformed is between 0 and 1
		if (amountTerraformed <= 0){
			amountTerraformed = 0;
		}
		if (amountTerraformed >= 1){
			amountTerraformed = 1;
		}
		//should just make sure the planet looks correct
		planet.renderer.material.SetFloat("_Blend", amountTerraformed);
	}
	//function to calculate the colour of the trail given the class of a planet
	public Color LineColour(HelperClasses.PlanetClass classification){
		Color colour = Color.white;

		// Classes with no case keep white.
		switch (classification){
		case HelperClasses.PlanetClass.BARREN:
			colour = classColours[0];
			break;
		case HelperClasses.PlanetClass.DESERT:
			colour = classColours[1];
			break;
		case HelperClasses.PlanetClass.TERRESTRIAL:
			colour = classColours[2];
			break;
		case HelperClasses.PlanetClass.AQUATIC:
			colour = classColours[3];
			break;
		case HelperClasses.PlanetClass.JUNGLE:
			colour = classColours[4];
			break;
		}
		return colour;
	}
	//function to calculate the texture appearance of a planet given it's class
	public Texture2D SurfaceTexture(HelperClasses.PlanetClass classification){
		Texture2D texture = null;

		// Classes with no case leave the texture null.
		switch (classification){
		case HelperClasses.PlanetClass.BARREN:
			texture = classTextures[0];
			break;
		case HelperClasses.PlanetClass.DESERT:
			texture = classTextures[1];
			break;
		case HelperClasses.PlanetClass.TERRESTRIAL:
			texture = classTextures[2];
			break;
		case HelperClasses.PlanetClass.AQUATIC:
			texture = classTextures[3];
			break;
		case HelperClasses.PlanetClass.JUNGLE:
			texture = classTextures[4];
			break;
		}
		return texture;
	}
	//this init function updates the appearance of the planet given its information
	public void Init (HelperClasses.StarInfo thisStar){
		FadeIn();
		//update the planet's info and then update the textures, colours, etc.
		information = thisStar;
		if (information.terraforming){
			//if this planet is terraforming then blend the textures together and produce a varying trail colour
			trailColour = TerraformCol(information.planetClass, information.howTerraformed);
			TerraformStart (information.planetClass, true);
		}
		else{
			//if it's not terraforming then just set the texture to the correct texture and set the trail colour accordingly
			planet.renderer.material.mainTexture = SurfaceTexture (information.planetClass);
			trailColour = LineColour (information.planetClass);
		}
	}
	//this is pretty self explanatory, just instantiate the appropriate number of each building and set it to a child of the planet
	void ConstructBuildings(){
		for (int i = 0; i < information.acellerators; i++){
			// Each building spawns at the planet's centre with a random rotation. Parenting it
			// makes it spin with the planet.
			GameObject acellerator = (GameObject)Instantiate (buildings[0], planet.transform.position, Random.rotation);
			acellerator.transform.parent = planet.transform;
		}
		for (int i = 0; i < information.batteries; i++){
			GameObject battery = (GameObject)Instantiate (buildings[1], planet.transform.position, Random.rotation);
			battery.transform.parent = planet.transform;
		}
		for (int i = 0; i < information.hives; i++){
			GameObject hive = (GameObject)Instantiate (buildings[2], planet.transform.position, Random.rotation);
			hive.transform.parent = planet.transform;
		}
		for (int i = 0; i < information.spires; i++){
			GameObject spire = (GameObject)Instantiate (buildings[3], planet.transform.position, Random.rotation);
			spire.transform.parent = planet.transform;
		}
	}
	//a function to start the fading in process
	public void FadeIn(){
		fadingIn = true;
		fadingOut = false;
		// FadeIn and FadeOut each clear the other flag, so only one fade runs at a time.
		existTime = 0;
	}
	//a function to start the fading out process
	public void FadeOut(){
		fadingIn = false;
		fadingOut = true;
		//set existtime to 2 so the planet will last for a little longer while the camera is panned away
		existTime = 2;
		BroadcastMessage("BuildingFadeOut", SendMessageOptions.DontRequireReceiver);
	}
	//a function to tell the camera which object to follow
	public Transform GetFocusTransform(){
		return trackingObject.transform;
	}
	//update the transforms of the planet, tracking object and the trail
	void Update () {
		transform.Rotate(new Vector3(0,20*Time.deltaTime,0));
		// The camera target sits halfway between this pivot and the planet.
		trackingObject.transform.position = Vector3.Lerp (transform.position, planet.transform.position, 0.5f);
		planet.transform.Rotate(new Vector3(0, 100*Time.deltaTime, 0));

		if (information.terraforming){
			//if terraforming then check if cross fading has finished yet. If not continue it, if it has then restart it with the new planet class
			if (crossFading == true){
				trailColour = TerraformCol(information.planetClass, information.howTerraformed);
				TerraformTex(information.planetClass, information.howTerraformed);
				//shine and lure effects
				BroadcastMessage("ManualFade",1-information.howTerraformed, SendMessageOptions.DontRequireReceiver);
			}
			else{
				// Sets crossFading, so the blend update runs from the next frame.
				TerraformStart(information.planetClass, true);
			} 
			// The tail end has zero alpha, so the trail fades out behind the planet.
			planetTrail.SetColors(trailColour, new Color(trailColour.r, trailColour.g, trailColour.b, 0.0f));
		}
		//if the planet is not terraforming (but is cross fading) then just update it accordingly
		else{
			if (crossFading == true){
				// This also clears crossFading, so it runs only once after terraforming stops.
				TerraformStart(information.planetClass, false);
				trailColour = LineColour (information.planetClass);
				planetTrail.SetColors(trailColour, new Color(trailColour.r, trailColour.g, trailColour.b, 0.0f));
			}
		}
		
		if (fadingIn){
			//this should be self explanatory, just add up the time and let the colours fade in
			existTime += Time.deltaTime;
			// The trail alpha scales with existTime, reaching full opacity after one second.
			planetTrail.SetColors(new Color(trailColour.r, trailColour.g, trailColour.b, trailColour.a*existTime), new Color(trailColour.r, trailColour.g, trailColour.b, 0.0f));
			planet.renderer.material.color = new Color(1,1,1,existTime);
			if (existTime >= 1){
				fadingIn = false;
				// fadingIn is cleared first, so buildings are built once per fade-in, only after
				// it finishes.
				ConstructBuildings();
			}
		}
		//similar for fading out except you need to destroy this planet at the end
		if(fadingOut){
			existTime -= (Time.deltaTime *2);
			planetTrail.SetColors(new Color(trailColour.r, trailColour.g, trailColour.b, trailColour.a*existTime), new Color(trailColour.r, trailColour.g, trailColour.b, 0.0f));		
			planet.renderer.material.color = new Color(1,1,1,existTime);
			if (existTime <= 0){
				fadingOut = false;
				// Destroys the whole object, including the trail and the planet if they are
				// children.
				Destroy (this.gameObject);
			}
		}
	}
}
