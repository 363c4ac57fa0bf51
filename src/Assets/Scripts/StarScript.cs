/*
 * Runs one star of the map: its economy, its population, its build queue, its combat and its links
 * to nearby stars, and it publishes all of this through a shared StarInfo that the info boxes
 * read. Setup comes from SetRules and from either addConnections (random generation) or
 * FakeAddConnections (values given directly). After that, Update recomputes the derived stats
 * every frame, and an outside caller runs StarUpdate once per cycle to apply income, growth,
 * production and combat. Drawing goes through the VectorGui given to SetLineControl, so that call
 * must come before Focus, OpenInfoBox, LightUp or TurnOff. Every list here is a fixed-size array
 * that is rebuilt by copying whenever it grows or shrinks.
 */
using UnityEngine;
using HelperClasses;

public class StarScript : MonoBehaviour {

/// <summary>
/// Assigned only by SetLineControl; every circle, line and info box is added or removed through it.
/// </summary>
VectorGui lineControl;
Circle selfCircle;
Line [] connectLines;
/// <summary>
/// SetVoidConnections supplies the slots; addConnections fills those whose GetValid is false, and
/// cullInvalid then drops any still unfilled.
/// </summary>
Connection [] connections = new Connection[0];
StarInfo information;
/// <summary>
/// box, fleetBox and fightBox are rebuilt by OpenInfoBox, while buildBox, resBox and milBox exist
/// only between Focus and DeFocus.
/// </summary>
InfoBox box, fleetBox, buildBox, milBox, resBox, fightBox;
/// <summary>
/// Friendly and enemy fleets present here; ResolveCombats walks this array and UpdateStats copies
/// it into information every frame.
/// </summary>
Fleet [] fleetsAtStar = new Fleet[0];
/// <summary>
/// UpdatedProduction works only on element 0; later entries wait their turn.
/// </summary>
QueuedBuilding [] productionQueue = new QueuedBuilding[0];
PlanetClass classification;
bool owned;
PlayerScript owner, capturingPlayer;
/// <summary>
/// Stays 999 until addConnections or FakeAddConnections sets it; it is the key passed to the
/// players' AddStar and RemoveStar and to the engine's Capture.
/// </summary>
int index = 999;
string starName = "Unnamed";
/// <summary>
/// All of these except biomass and maxRating are recomputed by UpdateStats every frame; biomass is
/// the only stock carried from cycle to cycle.
/// </summary>
float rating, maxRating, biomass, income, upkeep, storageCapacity, baseStorage;
/// <summary>
/// CanBuild caps accelerators at 5 and batteries at 10; hives and spires have no cap.
/// </summary>
int numOfBatteries = 0, numOfAccelerators = 0, numOfHives = 0, numOfSpires = 0;
public float hiveMaxPop = 60f, spireMaxPop = 100f;
public float hiveDudeGeneration = 10f, spireDudeGeneration = 20f;
/// <summary>
/// Each defender removes this much strength from every attacking fleet per cycle, so 150 defenders
/// take 15 off each fleet.
/// </summary>
float defenceStrength = 0.1f;
/// <summary>
/// The caps are building count times max pop; production counts only buildings that are not yet
/// full (see UpdateStats).
/// </summary>
float spirePopCap, hivePopCap, spireDudes, hiveDudes, hiveProduction, spireProduction;

public GameObject planetGroup;
float acceleratorPrice;
PlanetScript localPlanetScript;

public float hiveUpkeep = 100, spireUpkeep = 80, batteryUpkeep = 20;
public int acceleratorBuildTime = 5;
public float batteryPrice = 200;
public int batteryBuildTime = 2;
public float hivePrice = 1500;
public int hiveBuildTime = 4;
public float spirePrice = 1500;
public int spireBuildTime = 4;
public int terraformTime = 10;
/// <summary>
/// Length of a cycle, used only in the terraform progress; it stays 0 until SetRules or
/// SetCycleTime runs.
/// </summary>
float cycleTime;
/// <summary>
/// Seconds since the last StarUpdate while owned; it is reset there and drives the terraform
/// progress bar.
/// </summary>
float curCycle = 0;

bool underAttack;

public AudioClip rotUpSound;

// Use this for initialization
void Start () {

    // Yellow marks an unowned star; once the star is owned, Update recolours the circle each
    // frame.
    selfCircle = new Circle(transform, new Color(1, 1, 0, 1));
    // The first two text lines are overwritten with the name and class every frame by UpdateStats,
    // so the star number shows only until the first Update.
    information = new StarInfo(new string[] { "Star Number: " + index, PlanetClassString(), null, null });
    information.owner = this;
    information.openSound = rotUpSound;
    // Created here, without being registered with lineControl, so Update can set their line alpha
    // before OpenInfoBox ever runs.
    fleetBox = new InfoBox(this.transform, information, new Color(1, 0, 1, 1), InfoType.FLEETMENU);
    fightBox = new InfoBox(this.transform, information, new Color(1, 0, 1, 1), InfoType.FIGHTMENU);
}

/// <summary>
/// Copies the rule set into the public tuning fields; growthBuildTime becomes the accelerator build
/// time.
/// </summary>
public void SetRules(StarRules rules)
{
    hiveMaxPop = rules.maxHivePop;
    spireMaxPop = rules.maxSpirePop;
    hiveDudeGeneration = rules.hiveGeneration;
    spireDudeGeneration = rules.spireGeneration;
    hiveUpkeep = rules.hiveUpkeep;
    spireUpkeep = rules.spireUpkeep;
    batteryUpkeep = rules.batteryUpkeep;
    acceleratorBuildTime = rules.growthBuildTime;
    batteryPrice = rules.batteryPrice;
    batteryBuildTime = rules.batteryBuildTime;
    hivePrice = rules.hivePrice;
    hiveBuildTime = rules.hiveBuildTime;
    spirePrice = rules.spirePrice;
    spireBuildTime = rules.spireBuildTime;
    terraformTime = rules.terraformTime;
    cycleTime = rules.cycleTime;
}

public string GetName()
{
    return starName;
}

public StarInfo GetInfo()
{
    return information;
}

public PlayerScript GetOwner()
{
    return owner;
}

/// <summary>
/// Only hive population can launch; spire dudes never leave. The hive count falls by ceil(dudes /
/// hiveMaxPop), so launching 70 with a max of 60 removes 2 hives. The new fleet is registered with
/// the owner and with this star, so owner must be set.
/// </summary>
public void LaunchFleet(float dudesToLaunch)
{
    if (dudesToLaunch > hiveDudes)
    {
        Debug.LogError("Tried to launch too many dudes! Possible error?");
        return;
    }
    hiveDudes -= dudesToLaunch;
    numOfHives -= Mathf.CeilToInt(dudesToLaunch / hiveMaxPop);
    Fleet toAdd = new Fleet(owner, dudesToLaunch, this.transform);
    owner.AddFleet(toAdd);
    AddFleet(toAdd);
}

/// <summary>
/// The reverse of LaunchFleet: with a max of 60, landing 70 adds 70 hive dudes and 2 hives (cap
/// 120). The fleet itself is not taken out of fleetsAtStar here.
/// </summary>
public void LandFleet(float dudesToLand)
{
    hiveDudes += dudesToLand;
    numOfHives += Mathf.CeilToInt(dudesToLand / hiveMaxPop);
}

/// <summary>
/// Appends at the end of an array one longer than before; duplicates are not checked.
/// </summary>
public void AddFleet(Fleet newFleet)
{
    Fleet[] newFleetsAtStar = new Fleet[fleetsAtStar.Length + 1];
    for (int i = 0; i < newFleetsAtStar.Length;i++)
    {
        if (i == fleetsAtStar.Length) { newFleetsAtStar[i] = newFleet; }
        else { newFleetsAtStar[i] = fleetsAtStar[i]; }
    }
    fleetsAtStar = newFleetsAtStar;
}

/// <summary>
/// Two passes: the first compacts every fleet that does not match, by reference, into an array of
/// the same size and counts each match; the second trims off the empty tail. For example, removing
/// A from [A,B,A] gives [B,null,null] and then [B].
/// </summary>
public void RemoveFleet(Fleet removed)
{
    Fleet[] newFleetsAtStar = new Fleet[fleetsAtStar.Length];
    int removedMarks = 0;
    for (int i = 0; i < fleetsAtStar.Length; i++)
    {
        if (fleetsAtStar[i] == removed) { removedMarks++; }
        else { newFleetsAtStar[i - removedMarks] = fleetsAtStar[i]; }
    }
    fleetsAtStar = newFleetsAtStar;
    newFleetsAtStar = new Fleet[fleetsAtStar.Length - removedMarks];
    for (int i = 0; i < newFleetsAtStar.Length; i++)
    {
        newFleetsAtStar[i] = fleetsAtStar[i];
    }
    fleetsAtStar = newFleetsAtStar;
}

public QueuedBuilding[] GetProductionQueue()
{
    return productionQueue;
}

/// <summary>
/// Looks up the build time for the type and appends it to the end of the queue. A terraformer is
/// queued only with exactly 5 accelerators; otherwise nothing is added. A type not in the switch is
/// queued with a time of 0.
/// </summary>
public void AddToProductionQueue(BuildingType typeToBuild)
{
    int toAdd = 0;
    switch(typeToBuild)
    {
        case BuildingType.GROWTH:
            toAdd = acceleratorBuildTime;
            break;
        case BuildingType.BATTERY:
            toAdd = batteryBuildTime;
            break;
        case BuildingType.HIVE:
            toAdd = hiveBuildTime;
            break;
        case BuildingType.SPIRE:
            toAdd = spireBuildTime;
            break;
        case BuildingType.TERRAFORMER:
            if (numOfAccelerators != 5)
            {
                return;
            }
            toAdd = terraformTime;
            break;
        default:
            break;
    }
    QueuedBuilding[] newQueue = new QueuedBuilding[productionQueue.Length + 1];
    for (int i = 0; i < newQueue.Length; i++)
    {
        if (i < productionQueue.Length)
        {
            newQueue[i] = productionQueue[i];
        }
        else
        {
            newQueue[i] = new QueuedBuilding(typeToBuild, toAdd);
        }
    }
    productionQueue = newQueue;
    return;
}

/// <summary>
/// Compares each price with storageCapacity, the most biomass the star can hold, which tells
/// whether the cost can fit at all; current biomass is checked later by StartBuilding. A
/// terraformer needs all 5 accelerators and a class below JUNGLE. Unlisted types pass.
/// </summary>
public bool CanBuild(BuildingType typeToBuild)
{
    switch (typeToBuild)
    {
        case BuildingType.GROWTH:
            if (numOfAccelerators == 5 || storageCapacity < acceleratorPrice)
            {
                return false;
            }
            return true;
        case BuildingType.BATTERY:
            if (numOfBatteries == 10 || storageCapacity < batteryPrice)
            {
                return false;
            }
            return true;
        case BuildingType.HIVE:
            if (storageCapacity < hivePrice)
            {
                return false;
            }
            return true;
        case BuildingType.SPIRE:
            if (storageCapacity < spirePrice)
            {
                return false;
            }
            return true;
        case BuildingType.TERRAFORMER:
            if (numOfAccelerators != 5 || classification == PlanetClass.JUNGLE)
            {
                return false;
            }
            return true;
        default:
            return true;
    }
}

/// <summary>
/// Charges the price from current biomass and returns true, or returns false without charging. A
/// terraformer costs baseStorage, so a terrestrial star with maxRating 250 pays 1250.
/// </summary>
public bool StartBuilding(BuildingType typeToBuild)
{
    switch (typeToBuild)
    {
        case BuildingType.GROWTH:
            if (biomass < acceleratorPrice)
            {
                return false;
            }
            ConsumeBiomass(acceleratorPrice);
            return true;
        case BuildingType.BATTERY:
            if (biomass < batteryPrice)
            {
                return false;
            }
            ConsumeBiomass(batteryPrice);
            return true;
        case BuildingType.HIVE:
            if (biomass < hivePrice)
            {
                return false;
            }
            ConsumeBiomass(hivePrice);
            return true;
        case BuildingType.SPIRE:
            if (biomass < spirePrice)
            {
                return false;
            }
            ConsumeBiomass(spirePrice);
            return true;
        case BuildingType.TERRAFORMER:
            if (biomass < baseStorage)
            {
                return false;
            }
            ConsumeBiomass(baseStorage);
            return true;
        default:
            return false;
    }
}

/// <summary>
/// Spawns the planet prefab at the star, hands it the shared StarInfo, and registers build,
/// resource and military boxes anchored on the spawned planet. Its transform is returned for the
/// caller to focus on. Calling this again before DeFocus overwrites the box fields.
/// </summary>
public Transform Focus()
{
    GameObject tempObject = (GameObject)Instantiate(planetGroup, transform.position, transform.rotation);
    localPlanetScript = tempObject.GetComponent<PlanetScript>();
    localPlanetScript.Init(information);
    buildBox = new InfoBox(localPlanetScript.planet.transform, information, new Color(1, 0, 1, 1), InfoType.BUILDMENU); lineControl.AddInfoBox(buildBox);
    resBox = new InfoBox(localPlanetScript.planet.transform, information, new Color(1,0,1,1), InfoType.RESMENU); lineControl.AddInfoBox(resBox);
    milBox = new InfoBox(localPlanetScript.planet.transform, information, new Color(1,0,1,1), InfoType.MILMENU); lineControl.AddInfoBox(milBox);
    return localPlanetScript.planet.transform;
}

/// <summary>
/// Assumes Focus ran: it fades the spawned planet and unregisters the three boxes that Focus added.
/// </summary>
public void DeFocus()
{
    localPlanetScript.FadeOut();
    lineControl.RemoveInfoBox(buildBox);
    lineControl.RemoveInfoBox(resBox);
    lineControl.RemoveInfoBox(milBox);
}

public void SetCycleTime(float newCycles)
{
    cycleTime = newCycles;
}

/// <summary>
/// Moves the star's index from the old owner's list to the new one. Buildings, population and
/// underAttack are left as they are.
/// </summary>
public void Capture(PlayerScript newOwner)
{
    if (owned) { owner.RemoveStar(GetIndex()); }
    owned = true;
    owner = newOwner;
    owner.AddStar(GetIndex());
    
}

/// <summary>
/// Worked example: maxRating 250, 2 accelerators, TERRESTRIAL (modifier 1). rating = 125 + 25*2 =
/// 175 and income = 175. baseStorage = 125*1*10 = 1250; with 3 batteries, storage = 1250 + 125*3 =
/// 1625. acceleratorPrice = 625.
/// </summary>
private void UpdateStats()
{
    rating = (maxRating / 2) + ((maxRating / 10) * numOfAccelerators);
    income = rating * PlanetClassModifier();
    upkeep = hiveUpkeep * numOfHives + spireUpkeep * numOfSpires + batteryUpkeep * numOfBatteries;
    baseStorage = (maxRating / 2) * PlanetClassModifier() * 10;
    storageCapacity = baseStorage + (((baseStorage/10) * numOfBatteries));
    acceleratorPrice = baseStorage / 2;
    hivePopCap = numOfHives * hiveMaxPop;
    spirePopCap = numOfSpires * spireMaxPop;
    // Full buildings are subtracted: with 3 hives, 130 dudes and a max of 60, floor(130/60) = 2,
    // so production is 1*10 = 10.
    hiveProduction = (numOfHives - Mathf.Floor(hiveDudes/hiveMaxPop)) * hiveDudeGeneration;
    spireProduction = (numOfSpires - Mathf.Floor(spireDudes/spireMaxPop)) * spireDudeGeneration;
    
    //update the star's information
    information.batteries = numOfBatteries;
    information.acellerators = numOfAccelerators;
    information.hives = numOfHives;
    information.spires = numOfSpires;
    information.storedBiomass = biomass;
    information.totalBiomass = storageCapacity;
    information.income = income;
    information.upkeep = upkeep;
    information.planetClass = classification;
    information.hiveDudes = hiveDudes;
    information.spireDudes = spireDudes;
    information.hiveGrowth = hiveProduction;
    information.spireGrowth = spireProduction;
    information.popCap = hivePopCap + spirePopCap;
    information.SetFleets(fleetsAtStar);
    information.underAttack = underAttack;
    // Both text lines are rewritten every frame, which is why the class text follows terraforming
    // and capture.
    information.textLines[0] = starName;
    information.textLines[1] = PlanetClassString();
}


void Update () {
    // Runs before the colour and box logic so that information is current for any box drawn this
    // frame.
    UpdateStats();
    curCycle += Time.deltaTime;
    if(owned)
    {
        selfCircle.colour = new Color(owner.playerColour.r, owner.playerColour.g, owner.playerColour.b, selfCircle.colour.a);
    }
    if (underAttack)
    {
        // Color.Lerp clamps its factor to [0,1], so the star pulses toward the owner colour while
        // the sine is positive and holds pure red while it is negative. underAttack is set only
        // while an owner exists, so owner is non-null here.
        selfCircle.colour = Color.Lerp(Color.red, new Color(owner.playerColour.r, owner.playerColour.g, owner.playerColour.b, selfCircle.colour.a), Mathf.Sin(Time.time / 3));
        fightBox.lineColour.a = 1;
    }
    else
    {
        fightBox.lineColour.a = 0;
    }
    // The fleet box line shows only while some fleet is at the star.
    if (fleetsAtStar.Length != 0) { fleetBox.lineColour.a = 1; }
    else { fleetBox.lineColour.a = 0; }
    if(productionQueue.Length > 0)
    {
        if (productionQueue[0].GetBuildingType() == BuildingType.TERRAFORMER)
        {
            information.terraforming = true;
            // Example: cycleTime 2, terraformTime 10, 4 cycles remaining, curCycle 1 gives 1 -
            // (5*2 - 1)/10 = 0.1. With an empty queue, neither terraform field is touched.
            information.howTerraformed = 1 - (((productionQueue[0].GetTimeRemaining() + 1) * cycleTime) - curCycle) / terraformTime ;
        }
        else
        {
            information.terraforming = false;
            information.howTerraformed = 0;
        }
    }

}

/// <summary>
/// Called once per cycle. For an owned star, net income (income minus upkeep) is added through a
/// negative ConsumeBiomass, spires grow, and hives and production advance only when not under
/// attack; that flag is the one the previous cycle's ResolveCombats left. Combat runs even when the
/// star is unowned, so neutral stars can be taken.
/// </summary>
public void StarUpdate()
{
    if (owned)
    {
        ConsumeBiomass(-(income - upkeep));
        DoSpireGrowth();
        if(!underAttack) { DoHiveGrowth(); }
        curCycle = 0;
        if (!underAttack)
        {
            UpdatedProduction();
        }
    }
    ResolveCombats();
}

/// <summary>
/// Growth drops to a tenth under attack. Growth past the cap is refunded as biomass at price/1.5
/// for each building's worth: 50 over with a max of 100 and a price of 1500 gives 0.5*1000 = 500.
/// The refund is still clamped to storage.
/// </summary>
private void DoSpireGrowth()
{
    float spireProductionThisTurn = spireProduction;
    if (underAttack)
    {
        spireProductionThisTurn /= 10;
    }
    spireDudes += spireProductionThisTurn;
    float refund = 0;
    if (spireDudes > (spirePopCap))
    {
        refund += ((spireDudes - (spirePopCap)) / spireMaxPop) * (spirePrice / 1.5f);
        Debug.Log("Refunding Spires");
        spireDudes = spirePopCap;
    }
    ConsumeBiomass(-refund);
}

/// <summary>
/// The same overflow refund as for spires, without the attack reduction, since StarUpdate skips
/// this call during an attack.
/// </summary>
private void DoHiveGrowth()
{
    hiveDudes += hiveProduction;
    float refund = 0;
    if (hiveDudes > hivePopCap)
    {
        refund += ((hiveDudes - hivePopCap) / hiveMaxPop) * (hivePrice / 1.5f);
        Debug.Log("Refunding Hives");
        hiveDudes = hivePopCap;
    }
    ConsumeBiomass(-refund);
}

/// <summary>
/// Fleets of the owner are skipped. On a neutral star, the first foreign fleet captures it and the
/// loop stops. On an owned star, each hostile fleet and the defenders damage each other. If the
/// defenders reach zero, the star is wiped and captured by that fleet's owner.
/// </summary>
private void ResolveCombats()
{
    int fleetsAttacked = 0;
    foreach (Fleet p in fleetsAtStar)
    {
        if (p.GetOwner() == owner) { continue; }
        if (owner == null)
        {
            Debug.Log("Arrived at neutral planet");
            p.engine.Capture(GetIndex(), p.GetOwner().playerNumber);
            // The fleet lands only if the upkeep of the hives it would become fits in this star's
            // net income: strength 130 with a max of 60 makes 3 hives, 3*100 = 300 upkeep, so net
            // income must exceed 300.
            if (Mathf.CeilToInt(p.GetStrength() / hiveMaxPop) * hiveUpkeep < income - upkeep) { p.engine.LandFleet(p); }
            break;
        }
        else
        {
            Debug.Log("Fleet at enemy planet");
            fleetsAttacked++;
            // The warning fires only on the first cycle of an attack; after that, underAttack is
            // already true.
            if(!underAttack){ owner.WarnPlayer(Color.red, GetIndex(), "Planet at " + starName + " is under attack!!"); }
            underAttack = true;
            // Both sides use the numbers from before this exchange; the fleet is weakened first,
            // then the defenders lose its attack power.
            p.DepleteStrength((spireDudes + hiveDudes) * defenceStrength);
            ConsumeDudes(p.GetAttackPower());
            if (spireDudes + hiveDudes <= 0)
            {
                Debug.Log("There are no dudes remaining on this planet, it will now be captured");
                numOfSpires = 0;
                numOfHives = 0;
                // Captured stars step to the previous enumeration value unless already BARREN.
                // UpdateStats runs at once so that the landing check uses the reduced income.
                if(classification != PlanetClass.BARREN) { classification = classification - 1; }
                UpdateStats();
                capturingPlayer = p.GetOwner();
                owner.WarnPlayer(
                    capturingPlayer.playerColour, 
                    GetIndex(), 
                    (starName + " lost to " + capturingPlayer.playerName));
                p.engine.Capture(GetIndex(), p.GetOwner().playerNumber);
                if (Mathf.CeilToInt(p.GetStrength() / hiveMaxPop) * hiveUpkeep < income - upkeep) { p.engine.LandFleet(p); }
                break;
            }
        }
    }
    // With no hostile fleet this cycle the attack ends, and a note is sent only if the star was
    // being attacked and was not taken by capturingPlayer.
    if(fleetsAttacked == 0)
    {
        //if under attack
        if(underAttack && (owner != capturingPlayer)) { owner.AddNote(new Notification("Successfully defended planet at " + starName, Color.white, index)); }
        underAttack = false;
    }
}

/// <summary>
/// Spire dudes absorb damage first. If the hit fits within them, a spire is lost whenever more than
/// three spires' worth of capacity stands empty: 4 spires (cap 400) with 80 dudes leaves 320 &gt;
/// 300, so one goes. Otherwise spires drop to 0 and the rest hits hives, which may go negative;
/// ResolveCombats treats that as zero defenders.
/// </summary>
private void ConsumeDudes(float dudesConsumed)
{
    if (dudesConsumed <= spireDudes)
    {
        spireDudes -= dudesConsumed;
        if (spirePopCap - spireDudes > spireMaxPop * 3)
        {
            numOfSpires--;
        }
    }
    else
    {
        dudesConsumed -= spireDudes;
        spireDudes = 0;
        hiveDudes -= dudesConsumed;
    }
    Debug.Log("Planet took " + dudesConsumed + " damage, now only " + (spireDudes + hiveDudes) + " dudes remain");
}

/// <summary>
/// A positive amount spends and a negative one earns; the result is clamped to storageCapacity. Any
/// deficit is covered by selling batteries, then hives, then spires at half price: -150 with a
/// battery price of 200 sells two batteries and ends at 150. With nothing left to sell, biomass
/// stays negative.
/// </summary>
public void ConsumeBiomass(float consumeAmount)
{
    biomass -= consumeAmount;
    if (biomass > storageCapacity) { biomass = storageCapacity; }
    while (biomass < 0 && numOfBatteries > 0)
    {
        numOfBatteries--;
        biomass += batteryPrice / 2;
    }
    while (biomass < 0 && numOfHives > 0)
    {
        numOfHives--;
        biomass += hivePrice / 2;
    }
    while (biomass < 0 && numOfSpires > 0)
    {
        numOfSpires--;
        biomass += spirePrice / 2;
    }
}

/// <summary>
/// Drops the head of the queue and expects the queue to be non-empty; UpdatedProduction checks this
/// before calling.
/// </summary>
public void CancelCurrentProduction()
{
    QueuedBuilding[] newProdQue = new QueuedBuilding[productionQueue.Length - 1];
    for (int i = 0; i < newProdQue.Length; i++)
    {
        newProdQue[i] = productionQueue[i + 1];
    }
    productionQueue = newProdQue;
}

/// <summary>
/// Indices outside the queue are ignored. Later entries shift down one: removing 1 from [A,B,C]
/// gives [A,C]. The parameter hides the star's index field inside this method.
/// </summary>
public void CancelProductionAtIndex(int index)
{
    if(index >= productionQueue.Length || index < 0) { return; }
    QueuedBuilding[] newProdQue = new QueuedBuilding[productionQueue.Length - 1];
    for (int i = 0; i < newProdQue.Length; i++)
    {
        if (i < index) { newProdQue[i] = productionQueue[i]; }
        else { newProdQue[i] = productionQueue[i + 1]; }
    }
    productionQueue = newProdQue;
}

/// <summary>
/// Works only on the head. An item that has not started is dropped and the next one tried if
/// CanBuild refuses it. Otherwise StartBuilding charges for it; if that fails, the item waits for a
/// later cycle. Finished items add their building, leave the queue, and the method recurses, so
/// several finished items can complete in one cycle.
/// </summary>
private void UpdatedProduction()
{
    if (productionQueue.Length > 0)
    {
        if (!productionQueue[0].CheckIsBuilding())
        {
            if (!CanBuild(productionQueue[0].GetBuildingType()))
            {
                CancelCurrentProduction();
                UpdatedProduction();
                return;
            }
            if (StartBuilding(productionQueue[0].GetBuildingType()))
            {
                if (productionQueue[0].IsFinished())
                {
                    switch (productionQueue[0].GetBuildingType())
                    {
                        case BuildingType.GROWTH:
                            numOfAccelerators++;
                            break;
                        case BuildingType.BATTERY:
                            numOfBatteries++;
                            break;
                        case BuildingType.HIVE:
                            numOfHives++;
                            break;
                        case BuildingType.SPIRE:
                            numOfSpires++;
                            break;
                        // Terraforming resets batteries and accelerators to 0 and moves the class
                        // to the next enumeration value, raising the class modifier.
                        case BuildingType.TERRAFORMER:
                            numOfBatteries = 0;
                            numOfAccelerators = 0;
                            information.terraforming = false;
                            classification += 1;
                            Debug.Log("PLANET UPGRADED!!!!");
                            information.textLines[1] = PlanetClassString();
                            break;
                        default:
                            break;
                    }
                    QueuedBuilding[] newProdQue = new QueuedBuilding[productionQueue.Length - 1];
                    for (int i = 0; i < newProdQue.Length; i++)
                    {
                        newProdQue[i] = productionQueue[i+1];
                    }
                    productionQueue = newProdQue;
                    UpdatedProduction();
                    return;
                }
            }
        }
        else
        {
            // An item already marked as building is only checked for completion; nothing is
            // charged again.
            if (productionQueue[0].IsFinished())
            {
                switch (productionQueue[0].GetBuildingType())
                {
                    case BuildingType.GROWTH:
                        numOfAccelerators++;
                        break;
                    case BuildingType.BATTERY:
                        numOfBatteries++;
                        break;
                    case BuildingType.HIVE:
                        numOfHives++;
                        break;
                    case BuildingType.SPIRE:
                        numOfSpires++;
                        break;
                    case BuildingType.TERRAFORMER:
                        numOfBatteries = 0;
                        numOfAccelerators = 0;
                        information.terraforming = false;
                        classification += 1;
                        Debug.Log("PLANET UPGRADED!!!!");
                        information.textLines[1] = PlanetClassString();
                        break;
                    default:
                        break;
                }
                QueuedBuilding[] newProdQue = new QueuedBuilding[productionQueue.Length - 1];
                for (int i = 0; i < newProdQue.Length; i++)
                {
                    newProdQue[i] = productionQueue[i + 1];
                }
                productionQueue = newProdQue;
                UpdatedProduction();
                return;
            }
        }
    }
}

public void SetVoidConnections(Connection [] newConns)
{
    connections = newConns;
}

public int GetIndex()
{
    return index;
}

/// <summary>
/// Multiplies both income and storage in UpdateStats; a class outside the switch gives 0, zeroing
/// both.
/// </summary>
private float PlanetClassModifier()
{
    float returnValue = 0;
    switch (classification)
    {
        case PlanetClass.BARREN:
            returnValue = 0.1f;
            break;
        case PlanetClass.DESERT:
            returnValue = 0.5f;
            break;
        case PlanetClass.TERRESTRIAL:
            returnValue = 1;
            break;
        case PlanetClass.AQUATIC:
            returnValue = 2;
            break;
        case PlanetClass.JUNGLE:
            returnValue = 3;
            break;
        default:
            break;
    }
    return returnValue;
}

/// <summary>
/// Shown as the second text line of the info box; a class outside the switch gives an empty string.
/// </summary>
private string PlanetClassString()
{
    string returnValue = string.Empty;
    switch (classification)
    {
        case PlanetClass.BARREN:
            returnValue = "Barren Planet";
            break;
        case PlanetClass.DESERT:
            returnValue = "Desert Planet";
            break;
        case PlanetClass.TERRESTRIAL:
            returnValue = "Terrestrial Planet";
            break;
        case PlanetClass.AQUATIC:
            returnValue = "Aquatic Planet";
            break;
        case PlanetClass.JUNGLE:
            returnValue = "Jungle Planet";
            break;
        default:
            break;
    }
    return returnValue;
}

/// <summary>
/// Sets up the star from values given directly instead of rolling them; newClass uses the same 0–4
/// numbering as ConnectionsInfo.classnumber, and any other value leaves the class unchanged. No
/// back-links are reserved on the targets.
/// </summary>
public void FakeAddConnections(Connection[] newConnects, float newRating, int newClass, int newIndex, string newName)
{
    connections = newConnects;
    index = newIndex;
    starName = newName;
    maxRating = newRating;
    if (newClass == 0) { classification = PlanetClass.BARREN; }
    else if (newClass == 1) { classification = PlanetClass.DESERT; }
    else if (newClass == 2) { classification = PlanetClass.TERRESTRIAL; }
    else if (newClass == 3) { classification = PlanetClass.AQUATIC; }
    else if (newClass == 4) { classification = PlanetClass.JUNGLE; }
}

/// <summary>
/// Counts filled slots, asks the field for that many nearest valid stars within maxDist, and fills
/// the empty slots in order. Each target reserves a link back to this star. maxRating is a whole
/// number from 200 to 299 because Random.Range with int arguments excludes the upper bound.
/// </summary>
public ConnectionsInfo addConnections(StarField stars, int maxConnections, int starIndex, float maxDist, string newName)
{
    starName = newName;
    index = starIndex;
    int numOfNeeded = maxConnections;
    for (int i = 0; i < connections.Length; i++)
    {
        if (connections[i].GetValid()) { numOfNeeded--; }
    }
    Transform[] stuffToConnectTo = stars.GetNClosestValid(numOfNeeded, transform, maxDist);
    for (int i = 0, potCount = 0; i < connections.Length && potCount < stuffToConnectTo.Length; i++)
    {
        if (!connections[i].GetValid())
        {
            stuffToConnectTo[potCount].GetComponent<StarScript>().ReserveConnection(new Connection(transform));
            connections[i] = new Connection(stuffToConnectTo[potCount++]);
        }
    }
    ConnectionsInfo retValue = new ConnectionsInfo();
    maxRating = Random.Range(200, 300);
    retValue.rating = maxRating;
    retValue.index = index;
    retValue.starName = starName;
    // randNum in [0,10) picks the class: about 15% barren, 25% desert, 30% terrestrial, 20%
    // aquatic and 10% jungle.
    float randNum = Random.Range(0f, 10f);
    if (randNum < 1.5)
    {
        retValue.classnumber = 0;
        classification = PlanetClass.BARREN;
    }
    if (randNum >= 1.5 && randNum < 4)
    {
        retValue.classnumber = 1;
        classification = PlanetClass.DESERT;
    }
    if (randNum >= 4 && randNum < 7)
    {
        retValue.classnumber = 2;
        classification = PlanetClass.TERRESTRIAL;
    }
    if (randNum >= 7 && randNum < 9)
    {
        retValue.classnumber = 3;
        classification = PlanetClass.AQUATIC;
    }
    if (randNum >= 9)
    {
        retValue.classnumber = 4;
        classification = PlanetClass.JUNGLE;
    }
    // Slots that found no nearby star are dropped before the array is returned.
    cullInvalid();
    retValue.connections = connections;
    return retValue;
}

public void SetLineControl(VectorGui newControl)
{
    lineControl = newControl;
}

/// <summary>
/// Counts the invalid slots first to size the new array, then copies the valid ones in order.
/// </summary>
private void cullInvalid()
{
    int numInvalid = 0;
    for (int i = 0; i < connections.Length; i++)
    {
        if (!connections[i].GetValid()) { numInvalid++; }
    }
    Connection[] newConnects = new Connection[connections.Length - numInvalid];
    int newCount = 0;
    for (int i = 0; i < connections.Length; i++)
    {
        if (connections[i].GetValid()) { newConnects[newCount] = connections[i]; newCount++; }
    }
    connections = newConnects;
}

/// <summary>
/// Stores the back-link in the first empty slot; if every slot is full, it logs and the link is not
/// stored.
/// </summary>
private void ReserveConnection(Connection toReserve)
{
    if (GetReserved()) { Debug.Log("This Star is already Booked Out."); }
    for (int i = 0; i < connections.Length; i++)
    {
        if (!connections[i].GetValid())
        {
            connections[i] = toReserve;
            break;
        }
    }
}

/// <summary>
/// True when no slot is invalid, which includes a star with no slots at all.
/// </summary>
public bool GetReserved()
{
    bool returnValue = true;
    for (int i = 0; i < connections.Length; i++)
    {
        if (!connections[i].GetValid())
        {
            returnValue = false;
        }
    }
    return returnValue;
}

/// <summary>
/// A depth of 1 switched off, with nothing excluded, removes this star's circle, lines and boxes
/// without touching its neighbours.
/// </summary>
public void TurnOff()
{
    LightUp(1, 1, false, new Transform[0]);
}

/// <summary>
/// Passing false does nothing; boxes are removed through LightUp or TurnOff.
/// </summary>
public void OpenInfoBox (bool on)
{
    if (on)
    {
        box = new InfoBox(transform, information, new Color(1, 0, 1, 1), InfoType.STAR); 
        box.rotation = 60;
        lineControl.AddInfoBox(box);
        fleetBox = new InfoBox(this.transform, information, new Color(1, 0, 1, 1), InfoType.FLEETMENU); lineControl.AddInfoBox(fleetBox);
        fightBox = new InfoBox(this.transform, information, new Color(1, 0, 1, 1), InfoType.FIGHTMENU); lineControl.AddInfoBox(fightBox);
    }
}

/// <summary>
/// Draws or removes this star's circle and its lines to neighbours that are not in alreadyLit, and
/// returns those neighbours so the caller can spread outward with depth - 1. Depth 0 stops the
/// spread.
/// </summary>
public Transform [] LightUp (int depth, int totalDepth, bool on, Transform [] alreadyLit)
{
    if (depth == 0) { return new Transform[0]; }
    // With totalDepth 3: at depth 3 the circle and line starts get alpha 1 and line ends 2/3; at
    // depth 2 they get 2/3 and 1/2, so the glow fades outward.
    float distFromEdge = (float)depth / (float)totalDepth;
    float distFromCenter = ((float)depth - 1) / (float)depth;
    Connection [] newConns = new Connection[connections.Length];
    int numOfSkipped = 0, newConn = 0, count = 0;
    for (; newConn < connections.Length; newConn++)
    {
        bool breakOut = false;
        for(int j = 0; j < alreadyLit.Length; j++)
        {
            if(alreadyLit[j] == connections[newConn].GetTarget()) { breakOut = true; }
        }
        if (breakOut)
        {
            numOfSkipped++;
        }
        else
        {
            newConns[count] = connections[newConn];
            count++;
        }
    }
    // Entries past count are null and are trimmed off here.
    Connection[] newConnect = new Connection[newConns.Length - numOfSkipped];
    for(int i = 0; i < newConnect.Length; i++) { newConnect[i] = newConns[i]; }
    connectLines = new Line[newConnect.Length];
    for (int i = 0; i < connectLines.Length; i++)
    {
        connectLines[i] = new Line(transform, newConnect[i].GetTarget(), new Color(0, 1, 0, 1), new Color(0, 1, 0, 1), 0.4f);
    }
    if (!on)
    {
        lineControl.RemoveCircle(selfCircle);
        for (int i = 0; i < connectLines.Length; i++)
        {
            lineControl.RemoveLine(connectLines[i]);
        }
        if (box != null) { lineControl.RemoveInfoBox(box); }
        if (fleetBox != null) { lineControl.RemoveInfoBox(fleetBox); }
        if (fightBox != null) { lineControl.RemoveInfoBox(fightBox); }
    }
    else
    {
        Color toColorFrom = new Color(1, 1, 0, 1);
        if (owned) { toColorFrom = owner.playerColour; }
        selfCircle = new Circle(transform, toColorFrom);
        // Each step away from the starting star shifts existTime back by half a unit: depth 2 of 3
        // gives -0.5.
        selfCircle.existTime += (depth - totalDepth) / 2f;
        selfCircle.colour = new Color(selfCircle.colour.r, selfCircle.colour.g, selfCircle.colour.b, distFromEdge);
        lineControl.AddCircle(selfCircle);
        for (int i = 0; i < connectLines.Length; i++)
        {
            connectLines[i].existTime += (depth - totalDepth) / 2f;
            connectLines[i].startColour = new Color(connectLines[i].startColour.r, connectLines[i].startColour.g, connectLines[i].startColour.b, distFromEdge);
            connectLines[i].endColour = new Color(connectLines[i].endColour.r, connectLines[i].endColour.g, connectLines[i].endColour.b, distFromCenter);
            lineControl.AddLine(connectLines[i]);
        }
    }
    Transform [] retValue = new Transform[newConnect.Length];
    for (int i = 0; i < retValue.Length; i++) { retValue[i] = newConnect[i].GetTarget(); }
    return retValue;
}

/// <summary>
/// Returns the target of every slot, in slot order.
/// </summary>
public Transform [] GetConnectedTransforms()
{
    Transform [] returnValue = new Transform[connections.Length];
    for(int i = 0; i < returnValue.Length; i++)
    {
        returnValue[i] = connections[i].GetTarget();
    }
    return returnValue;
}

/// <summary>
/// owner must already be set. Only the game instance that owns the player's network view selects
/// the star.
/// </summary>
public void ForceHomeworld()
{
    maxRating = 300;
    classification = PlanetClass.JUNGLE;
    numOfSpires = 2;
    numOfHives = 1;
    if (owner.networkView.isMine) { owner.ForceSelectStar(index); }
}

/// <summary>
/// Buildings and population remain. The new yellow circle is not registered with lineControl here.
/// </summary>
public void Abandon()
{
    owner = null;
    owned = false;
    underAttack = false;
    Debug.Log("Abandoning star");
    selfCircle = new Circle(transform, new Color(1, 1, 0, 1));
}

}
