/*
 * Builds in code the objects a Unity scene would hold and wires the scripts to one another. Build
 * makes the player, planet group, real star and several small objects and hands them to
 * Scene.MakePrefab. It then makes the GUI camera, camera rig, star field, chat, game engine and
 * menu as live objects, each given the references its scripts read. Order matters: the engine
 * takes the star field, GUI camera, VectorGui and camera orbit already made. Rules reads field
 * values from the star and player scripts, so those scripts must be added first.
 */
using HelperClasses;
using UnityEngine;

// Builds what Unity's scene would hold: the scene objects, the prefabs and every public field the scripts read.
public static class GameScene
{
    /// <summary>
    /// A 1 by 1 texture that carries only a name, which the GUI records in place of an image.
    /// </summary>
    public static Texture2D Texture(string name)
    {
        return new Texture2D(1, 1) { name = name };
    }

    private static AudioClip Clip(string name)
    {
        return new AudioClip { name = name };
    }

    /// <summary>
    /// The object starts at the origin and the parent setter keeps its world position, so under a
    /// parent at the origin its local position is zero until the caller sets it, as with the planet
    /// at (7, 0, 0).
    /// </summary>
    private static GameObject Child(string name, GameObject parent)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    /// <summary>
    /// The Renderer means the renderer shortcut on the object is not null, and neither is it on a
    /// copy, since a copy gets components of the same types.
    /// </summary>
    private static GameObject Prefab(string name)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<Renderer>();
        Scene.MakePrefab(go);
        return go;
    }

    public static void Build(int level)
    {
        GameObject player = new GameObject("Player");
        // PlayerScript is added inside this statement and becomes the view's observed component;
        // the next line looks it up again to set its sounds.
        player.AddComponent<NetworkView>().observed = player.AddComponent<PlayerScript>();
        PlayerScript playerScript = player.GetComponent<PlayerScript>();
        playerScript.sounds = new PlayerScript.SoundClass
        {
            nextPlanet = Clip("nextPlanet"), prevPlanet = Clip("prevPlanet"), overviewOn = Clip("overviewOn"),
            overviewOff = Clip("overviewOff"), alertSound = Clip("alertSound")
        };
        Scene.MakePrefab(player);

        GameObject planetGroup = new GameObject("PlanetGroup");
        PlanetScript planetScript = planetGroup.AddComponent<PlanetScript>();
        planetScript.planet = Child("Planet", planetGroup);
        planetScript.planet.AddComponent<Renderer>();
        planetScript.planet.transform.localPosition = new Vector3(7, 0, 0);
        planetScript.trailObject = Child("Trail", planetGroup);
        planetScript.trailObject.AddComponent<LineRenderer>();
        planetScript.trackingObject = Child("TrackingObject", planetGroup);
        // Five colours and, on the next line, five textures, in the same order as the five
        // PlanetClass values from BARREN to JUNGLE.
        planetScript.classColours = new[] { new Color(0.5f, 0.5f, 0.5f), new Color(0.9f, 0.7f, 0.3f), new Color(0.3f, 0.8f, 0.3f), new Color(0.2f, 0.4f, 1f), new Color(0f, 0.6f, 0.2f) };
        planetScript.classTextures = new[] { Texture("barren"), Texture("desert"), Texture("terrestrial"), Texture("aquatic"), Texture("jungle") };
        // Four prefabs matching the first four BuildingType values in order; TERRAFORMER gets
        // none.
        string[] buildingNames = { "Growth", "Battery", "Hive", "Spire" };
        planetScript.buildings = new GameObject[buildingNames.Length];
        for (int i = 0; i < buildingNames.Length; i++)
        {
            planetScript.buildings[i] = new GameObject(buildingNames[i]);
            planetScript.buildings[i].AddComponent<BuildingScript>();
            Scene.MakePrefab(planetScript.buildings[i]);
        }
        Scene.MakePrefab(planetGroup);

        GameObject realStar = new GameObject("RealStar");
        realStar.AddComponent<NetworkView>();
        realStar.AddComponent<SphereCollider>().radius = 2f;
        StarScript starScript = realStar.AddComponent<StarScript>();
        starScript.planetGroup = planetGroup;
        starScript.rotUpSound = Clip("rotUp");
        Scene.MakePrefab(realStar);

        // Five blank custom styles, so indexes 0 to 4 of customStyles exist to be read.
        GUISkin skin = new GUISkin { customStyles = new[] { new GUIStyle(), new GUIStyle(), new GUIStyle(), new GUIStyle(), new GUIStyle() } };
        GameObject guiCamera = new GameObject("GUICamera");
        Camera guiCam = guiCamera.AddComponent<Camera>();
        guiCam.orthographic = true;
        VectorGui vectorGui = guiCamera.AddComponent<VectorGui>();
        // Line is made a prefab directly rather than through Prefab, because it gets a
        // LineRenderer instead of the plain Renderer that Prefab adds.
        vectorGui.Line = new GameObject("Line");
        vectorGui.Line.AddComponent<LineRenderer>();
        Scene.MakePrefab(vectorGui.Line);
        vectorGui.Circle = Prefab("Circle");
        vectorGui.triangle = Prefab("Triangle");
        vectorGui.CustomSkin = skin;
        vectorGui.textures = new VectorGui.TextureClass
        {
            batteryTex = Texture("battery"), growthTex = Texture("growth"), buildIcon = Texture("build"), hiveIcon = Texture("hive"),
            spireIcon = Texture("spire"), terraformIcon = Texture("terraform"), milIcon = Texture("military"), battleIcon = Texture("battle"),
            retreatIcon = Texture("retreat"), launchIcon = Texture("launch"), mergeIcon = Texture("merge"), landIcon = Texture("land"),
            pathfindIcon = Texture("pathfind")
        };
        vectorGui.sounds = new VectorGui.SoundClass { buttonPress = Clip("buttonPress"), launchFleet = Clip("launchFleet") };

        GameObject rig = new GameObject("CameraRig");
        SpaceCamOrbit orbit = rig.AddComponent<SpaceCamOrbit>();
        GameObject worldCamera = Child("WorldCamera", rig);
        worldCamera.transform.localPosition = new Vector3(0, 0, -1000);
        // Camera.main is set here, before vectorGui.WorldCam reads it on the next line; the camera
        // sits 1000 units back on z from the rig.
        Camera.main = worldCamera.AddComponent<Camera>();
        vectorGui.WorldCam = Camera.main;

        GameObject starField = new GameObject("StarField");
        starField.AddComponent<NetworkView>();
        Stars stars = starField.AddComponent<Stars>();
        stars.fakeStar = Prefab("FakeStar");
        stars.realStar = realStar;
        stars.guiCamera = guiCamera;

        GameObject chat = new GameObject("Chat");
        chat.AddComponent<NetworkView>();
        ChatGUI chatGui = chat.AddComponent<ChatGUI>();

        GameObject engineObject = new GameObject("GameEngine");
        engineObject.AddComponent<NetworkView>();
        GameEngine engine = engineObject.AddComponent<GameEngine>();
        engine.starField = starField;
        engine.chatBox = chatGui;
        engine.guiCamera = guiCamera;
        engine.lineControl = vectorGui;
        engine.cam = orbit;
        // This runs after the star and player scripts are added, because Rules copies their
        // current field values.
        engine.rules = Rules(starScript, playerScript);
        vectorGui.engine = engine;

        GameObject menu = new GameObject("Menu");
        NetworkControl control = menu.AddComponent<NetworkControl>();
        control.Player = player;
        control.engine = engine;
        control.logoTex = Texture("logo");
        control.IPString = "127.0.0.1";
    }

    // The rules, from the scripts' own defaults where they have them.
    private static StarRules Rules(StarScript star, PlayerScript player)
    {
        // fieldRadius halves the preferred diameter, so a diameter of 200 gives 100.
        // victoryPercentage, the two connection limits and jumpTime are fixed here.
        // growthBuildTime takes the star's acceleratorBuildTime, and every other value is copied
        // from the two scripts.
        return new StarRules
        {
            numInField = player.preferredStars,
            fieldRadius = player.preferredStarfieldDiameter / 2f,
            cycleTime = player.preferredGamespeed,
            victoryPercentage = 0.5f,
            maxConnections = 4,
            maxConnectionDistance = 60f,
            maxHivePop = star.hiveMaxPop,
            maxSpirePop = star.spireMaxPop,
            hiveGeneration = star.hiveDudeGeneration,
            spireGeneration = star.spireDudeGeneration,
            hiveUpkeep = star.hiveUpkeep,
            spireUpkeep = star.spireUpkeep,
            batteryUpkeep = star.batteryUpkeep,
            growthBuildTime = star.acceleratorBuildTime,
            batteryBuildTime = star.batteryBuildTime,
            hiveBuildTime = star.hiveBuildTime,
            spireBuildTime = star.spireBuildTime,
            terraformTime = star.terraformTime,
            batteryPrice = star.batteryPrice,
            hivePrice = star.hivePrice,
            spirePrice = star.spirePrice,
            jumpTime = 3
        };
    }
}
