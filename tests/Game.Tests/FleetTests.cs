/*
 * Tests fleets launched from the homeworld, star 0: the military box and its slider, routes drawn
 * by waypoints and the jumps that follow, capture and landing, merging in the fleet box, route
 * tracing over hyperroads, and withdrawal. Launch begins a game, waits for enough hive troops and
 * returns the newest fleet at star 0. Orders are given either through SetOrders with a
 * FleetItinerary or through the fleet box, and results are polled with Until. Hops measures road
 * distance by breadth-first search, so the route tests can pick stars a known number of jumps
 * away.
 */
using System.Globalization;
using System.Linq;
using HelperClasses;
using UnityEngine;
using Xunit;
using static Sights;

// Launch, orders, capture of a neutral star, land and merge, and the rules they rest on.
public class FleetTests
{
    private static Fleet[] FleetsAt(int star) => Star(star).GetInfo().GetFleets();

    // Begins, waits for hive troops and launches a fleet of that many from the homeworld.
    private static Fleet Launch(Play play, float troops, float waitFor = 0)
    {
        play.Begin();
        // Waits for troops plus waitFor, so waitFor troops stay at home for a second launch.
        // Example: Launch(play, 30, 5) waits for 35, launches 30 and leaves at least 5.
        Assert.True(play.Until(() => Star(0).GetInfo().hiveDudes >= troops + waitFor));
        Engine.LaunchShips(0, troops);
        play.Do("wait 0.1");
        // The newest fleet is taken to be last in the star's list.
        return FleetsAt(0).Last();
    }

    [Fact]
    public void MilitaryBoxLaunchesTheTroopsPickedOnTheSlider()
    {
        using Play play = new Play();
        play.Begin();
        Assert.True(play.Until(() => Star(0).GetInfo().hiveDudes >= 40));
        play.Do("key f");
        play.Do("wait 2");
        play.Click("military", "Button");
        play.Do("wait 2.5");
        GUIControl slider = GUI.lastPass.First(c => c.kind == "Slider");
        // Clicks the middle of the slider, 5 pixels below its top, to pick an amount, then reads
        // the slider's value with the invariant culture.
        play.Do("click " + (slider.rect.x + slider.rect.width / 2) + " " + (slider.rect.y + 5));
        play.Do("wait 0.1");
        float picked = float.Parse(GUI.lastPass.First(c => c.kind == "Slider").value, CultureInfo.InvariantCulture);
        float hiveTroops = Star(0).GetInfo().hiveDudes;
        play.Click(GUI.lastPass.First(c => c.tooltip.StartsWith("Launch a Fleet")), "launch");
        play.Do("wait 0.1");
        // The launched fleet is within one troop of the picked amount.
        Assert.InRange(FleetsAt(0).Single().GetStrength(), picked - 1f, picked + 1f);
        Assert.True(Star(0).GetInfo().hiveDudes < hiveTroops);
        Assert.Equal(0, Star(0).GetInfo().hives);
        // Launching more troops than the star holds only logs an error, and no second fleet
        // appears.
        Engine.LaunchShips(0, 1000);
        play.Do("wait 0.1");
        Assert.Contains("ERROR: Tried to launch too many dudes!", play.log.ToString());
        Assert.Single(FleetsAt(0));
    }

    [Fact]
    public void WaypointsDrawTheRouteAndTheFleetWaitsJumpsAndArrives()
    {
        using Play play = new Play();
        Fleet fleet = Launch(play, 30, 5);
        Engine.LaunchShips(0, 5);
        play.OpenFleetBox();
        // Fleet box rows read number, colon, strength; this one is the 30-troop fleet.
        Assert.NotNull(play.Control("1: 30", "Grid"));
        // An arrow key holds off the camera's idle spin while the test aims at stars.
        play.Do("key left");
        play.Click(play.Tip("Set waypoints"), "waypoints");
        play.Do("wait 0.2");
        // A neighbour that no box covers and no nearer star hides.
        StarScript target = Star(0).GetConnectedTransforms().Select(t => t.GetComponent<StarScript>()).First(s =>
        {
            Vector3 p = Camera.main.WorldToScreenPoint(s.transform.position);
            return !GUI.lastPass.Any(c => c.rect.Contains(new Vector3(p.x, Screen.height - p.y, 0)))
                && Physics.Raycast(Camera.main.ScreenPointToRay(p), out RaycastHit hit) && hit.collider.transform == s.transform;
        });
        // The first screen column on the middle row where a ray hits no star.
        Vector3 empty = Enumerable.Range(0, Screen.width).Select(x => new Vector3(x, Screen.height / 2, 0)).First(p => !Physics.Raycast(Camera.main.ScreenPointToRay(p), out RaycastHit _));
        // The pointer is still on the button, and a star may lie behind it; off the stars no route is drawn.
        play.Do("move " + empty.x + " " + (Screen.height - empty.y));
        play.Do("wait 0.6");
        // With the pointer off every star, no red route is drawn; hovering the target draws one.
        Assert.Equal(0, RedLines());
        play.Do("move " + At(target));
        play.Do("wait 0.05");
        Assert.True(RedLines() > 0);
        play.Do("click " + At(target));
        play.Do("wait 0.2");
        // Clicking the target sets the route and leaves the fleet unselected.
        Assert.False(fleet.selected);
        float ordered = Time.time, cycle = Engine.rules.cycleTime;
        // A path turned off when another fleet is picked is drawn again when it is picked again.
        foreach (string pick in new[] { "2: 5", "1: 30", "2: 5" })
        {
            play.Click(pick, "Grid");
            play.Do("wait 1");
        }
        int before = RedLines();
        play.Click("1: 30", "Grid");
        play.Do("wait 0.1");
        Assert.True(RedLines() > before);
        Assert.True(play.Until(() => !FleetsAt(0).Contains(fleet)));
        float left = Time.time;
        // The fleet waits more than a cycle before leaving star 0, then takes more than jumpTime -
        // 1 cycles to arrive.
        Assert.True(left - ordered > cycle);
        Assert.True(play.Until(() => fleet.GetAtStar() == target.transform));
        Assert.True(Time.time - left > (Engine.rules.jumpTime - 1) * cycle);
        Assert.Contains(fleet, FleetsAt(target.GetIndex()));
    }

    /// <summary>
    /// Counts line renderers whose start colour is pure red, the colour the routes are drawn in.
    /// </summary>
    private static int RedLines() => Scene.objects.Select(o => o.GetComponent<LineRenderer>()).Count(l => l != null && l.startColor.r == 1f && l.startColor.g == 0f && l.startColor.b == 0f);

    [Fact]
    public void AFleetCapturesANeutralStarAndLandsWhenItsIncomeCoversTheUpkeep()
    {
        using Play play = new Play();
        Fleet fleet = Launch(play, 30);
        StarScript target = Star(0).GetConnectedTransforms()[0].GetComponent<StarScript>();
        // Decided before the order: if the target's income exceeds hiveUpkeep, the fleet lands as
        // a hive; otherwise it stays as a fleet at the captured star.
        bool lands = Engine.rules.hiveUpkeep < target.GetInfo().income;
        fleet.SetOrders(new FleetItinerary(new[] { target.transform }));
        Assert.True(play.Until(() => target.GetOwner() != null));
        Assert.Equal(play.Find<PlayerScript>(), target.GetOwner());
        play.Do("wait 0.1");
        Assert.NotNull(play.Control("Captured " + target.GetName()));
        Assert.Equal(lands ? 1 : 0, target.GetInfo().hives);
        Assert.Equal(!lands, FleetsAt(target.GetIndex()).Contains(fleet));
    }

    [Fact]
    public void FleetBoxLandsAFleetAndMergesTwo()
    {
        using Play play = new Play();
        Launch(play, 20, 10);
        Engine.LaunchShips(0, 10);
        play.OpenFleetBox();
        // Selects the second fleet, of 10, and merges it into the first to give one fleet of 30.
        play.Click("2: 10", "Grid");
        play.Do("wait 0.1");
        play.Click(play.Tip("Merge with this fleet"), "merge");
        play.Do("wait 0.2");
        Fleet merged = FleetsAt(0).Single();
        Assert.Equal(30f, merged.GetStrength(), 1);
        float hiveTroops = Star(0).GetInfo().hiveDudes;
        int hives = Star(0).GetInfo().hives;
        play.Click(play.Tip("Land on planet"), "land");
        play.Do("wait 0.2");
        Assert.Empty(FleetsAt(0));
        // Landing adds all 30 troops to the hive troops and one hive to the star.
        Assert.Equal(hiveTroops + 30f, Star(0).GetInfo().hiveDudes, 1);
        Assert.Equal(hives + 1, Star(0).GetInfo().hives);
    }

    [Fact]
    public void RoutesFollowHyperroadsUpToSixJumpsAndEndOnTheLastStar()
    {
        using Play play = new Play();
        play.Begin();
        StarScript start = Star(0);
        // May be null when no star is more than six jumps away, so the empty-route check is
        // skipped then.
        StarScript far = Enumerable.Range(0, Engine.rules.numInField).Select(Star).FirstOrDefault(s => Hops(start, s) > 6);
        StarScript near = Enumerable.Range(0, Engine.rules.numInField).Select(Star).First(s => Hops(start, s) == 3);
        // The route leaves out the start star and ends on the target, one entry per jump: three
        // entries for a star three hops away.
        int[] route = Engine.stars.TraceRoute(near.GetIndex(), 0, 6).GetIntArray();
        Assert.Equal(3, route.Length);
        Assert.Equal(near.GetIndex(), route[2]);
        int at = 0;
        // Each step must follow a road from the star before it.
        foreach (int next in route)
        {
            Assert.Contains(Star(next).transform, Star(at).GetConnectedTransforms());
            at = next;
        }
        if (far != null)
            Assert.Empty(Engine.stars.TraceRoute(far.GetIndex(), 0, 6).GetIntArray());
        FleetItinerary itinerary = new FleetItinerary(new[] { Star(1).transform, Star(2).transform });
        Assert.Equal(Star(1).transform, itinerary.GetNextDest());
        Assert.Equal(Star(2).transform, itinerary.GetNextDest());
        // An itinerary hands out its stars in order and then keeps returning the last one.
        Assert.Equal(Star(2).transform, itinerary.GetNextDest());
    }

    private static int Hops(StarScript from, StarScript to)
    {
        // Adds every neighbour of the reached set in each round and returns the first round that
        // contains the target. Example: a direct neighbour gives 1. After 40 rounds int.MaxValue
        // is returned, so an unreachable star counts as far away.
        Transform[] reached = { from.transform };
        for (int hops = 0; hops < 40; hops++)
        {
            if (reached.Contains(to.transform))
                return hops;
            reached = reached.Concat(reached.SelectMany(t => t.GetComponent<StarScript>().GetConnectedTransforms())).Distinct().ToArray();
        }
        return int.MaxValue;
    }

    [Fact]
    public void WithdrawReturnsOnlyToAPreviousStarAndAFleetWithNoStrengthIsDestroyed()
    {
        using Play play = new Play();
        Fleet fleet = Launch(play, 20);
        // A fleet that has not yet left its first star has nowhere to withdraw to and is still at
        // star 0 six cycles later.
        fleet.Withdraw();
        play.Do("wait " + Engine.rules.cycleTime * 6);
        Assert.Equal(Star(0).transform, fleet.GetAtStar());
        Transform next = Star(0).GetConnectedTransforms()[0];
        // The neighbour is first made the player's own, so the fleet arrives at a star it owns
        // before withdrawing back to star 0.
        Engine.Capture(next.GetComponent<StarScript>().GetIndex(), 0);
        fleet.SetOrders(new FleetItinerary(new[] { next }));
        Assert.True(play.Until(() => fleet.GetAtStar() == next));
        fleet.Withdraw();
        Assert.True(play.Until(() => fleet.GetAtStar() == Star(0).transform));
        // Taking 100 from a 20-strength fleet removes it from star 0's list.
        fleet.DepleteStrength(100f);
        Assert.True(play.Until(() => !FleetsAt(0).Contains(fleet)));
    }
}
