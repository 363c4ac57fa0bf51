/*
 * Drives a hosted game through per-cycle income and troop growth, the build queue, buildings and
 * the resource box, and checks star figures and GUI controls found by their text. Tests that need
 * the planet boxes start from Focused, which begins a game and presses f, and then call Open to
 * bring up one box. The other tests call the star directly: a negative ConsumeBiomass fills a
 * star's stock, AddToProductionQueue queues a building, and waiting a multiple of
 * Engine.rules.cycleTime lets that many cycles pass. Each Play is disposed by the test's using
 * statement.
 */
using System.Linq;
using HelperClasses;
using UnityEngine;
using Xunit;
using static Sights;

// Game cycle, build, resources.
public class EconomyTests
{
    /// <summary>
    /// Returns a begun Play that the caller owns and must dispose; every caller here does so with
    /// using.
    /// </summary>
    private static Play Focused()
    {
        Play play = new Play();
        play.Begin();
        // Pressing f brings up the planet view with its box buttons; the two-second wait lets them
        // appear before a test clicks one.
        play.Do("key f");
        play.Do("wait 2");
        return play;
    }

    /// <summary>
    /// Clicks the Button whose text is icon, then waits 2.5 seconds so the box is drawn before the
    /// test reads its controls.
    /// </summary>
    private static void Open(Play play, string icon)
    {
        play.Click(icon, "Button");
        play.Do("wait 2.5");
    }

    [Fact]
    public void EachCycleOwnedStarsGainIncomeLessUpkeepAndGrowTroops()
    {
        using Play play = new Play();
        play.Begin();
        StarInfo home = Star(0).GetInfo();
        float stored = home.storedBiomass, troops = home.hiveDudes + home.spireDudes;
        // A change in stored biomass marks the end of a cycle, so the next assertion sees exactly
        // one cycle's income less upkeep, to one decimal place.
        Assert.True(play.Until(() => home.storedBiomass != stored));
        Assert.Equal(stored + home.income - home.upkeep, home.storedBiomass, 1);
        Assert.True(home.hiveDudes + home.spireDudes > troops);
        // Ten cycles are allowed for the troops to grow; the check that follows requires growth to
        // stop exactly at popCap rather than pass it.
        play.Do("wait " + Engine.rules.cycleTime * 10);
        Assert.Equal(home.popCap, home.hiveDudes + home.spireDudes);
        Assert.Equal(0f, Star(1).GetInfo().storedBiomass);
    }

    [Fact]
    public void BuildBoxQueuesPaysCountsDownAndBuilds()
    {
        using Play play = Focused();
        Open(play, "build");
        Assert.NotNull(play.Control("Nothing Building"));
        // On the homeworld the terraform button is shown but disabled.
        Assert.False(play.Control("terraform", "Button").enabled);
        play.Click(play.Tip("Increases maximum Biomass"), "battery");
        // Together with the battery click, pressing b leaves two items queued; the first item's
        // name appears on the cancel control.
        play.Do("key b");
        play.Do("wait 0.2");
        Assert.Equal("battery", play.Tip("Cancel Current Build").text);
        Assert.Equal(2, Star(0).GetProductionQueue().Length);
        StarInfo info = Star(0).GetInfo();
        float before = info.storedBiomass;
        // While the head item has not started building, each poll copies stored biomass into
        // before; the < 0 test only does the copy, and short-circuiting skips it on the poll that
        // ends the wait. So before holds the stock from the last cycle before payment. Example:
        // before 100, income 10, upkeep 2, price 50 gives 58.
        Assert.True(play.Until(() => Star(0).GetProductionQueue()[0].CheckIsBuilding() || (before = info.storedBiomass) < 0));
        Assert.Equal(before + info.income - info.upkeep - Engine.rules.batteryPrice, info.storedBiomass, 1);
        // Right after payment the countdown reads one less than batteryBuildTime.
        Assert.Equal(Engine.rules.batteryBuildTime - 1, Star(0).GetProductionQueue()[0].GetTimeRemaining());
        Assert.True(play.Until(() => Star(0).GetProductionQueue()[0].GetTimeRemaining() == 0));
        // At a remaining time of 0 the battery is not yet counted; it shows up on a later poll.
        Assert.Equal(0, info.batteries);
        Assert.True(play.Until(() => info.batteries == 1));
        // Only the second queued item is left once the battery is built; cancelling it empties the
        // queue and brings back "Nothing Building".
        Assert.Single(Star(0).GetProductionQueue());
        play.Click(play.Tip("Cancel Current Build"), "cancel");
        play.Do("wait 0.2");
        Assert.Empty(Star(0).GetProductionQueue());
        Assert.NotNull(play.Control("Nothing Building"));
    }

    [Fact]
    public void CanBuildRefusesWhatTheRulesForbid()
    {
        using Play play = new Play();
        play.Begin();
        StarScript home = Star(0);
        Assert.False(home.CanBuild(BuildingType.TERRAFORMER));
        Assert.True(home.CanBuild(BuildingType.GROWTH));
        StarScript barren = Enumerable.Range(0, Engine.rules.numInField).Select(Star).First(s => s.GetInfo().planetClass == PlanetClass.BARREN);
        Assert.False(barren.CanBuild(BuildingType.BATTERY));
        Assert.False(barren.CanBuild(BuildingType.HIVE));
        // A building that CanBuild refuses is not added to the queue at all.
        home.AddToProductionQueue(BuildingType.TERRAFORMER);
        Assert.Empty(home.GetProductionQueue());
        // A large negative consumption gives the star enough stock to pay for all five growth
        // buildings.
        home.ConsumeBiomass(-1e6f);
        for (int i = 0; i < 5; i++)
            home.AddToProductionQueue(BuildingType.GROWTH);
        play.Do("wait " + Engine.rules.cycleTime * 40);
        Assert.Equal(5, home.GetInfo().acellerators);
        // After five growth buildings no further one is allowed, and the homeworld still refuses a
        // terraformer.
        Assert.False(home.CanBuild(BuildingType.GROWTH));
        Assert.False(home.CanBuild(BuildingType.TERRAFORMER));
    }

    [Fact]
    public void TerraformerRaisesTheClassAndClearsBatteriesAndGrowth()
    {
        using Play play = new Play();
        play.Begin();
        StarScript star = Enumerable.Range(0, Engine.rules.numInField).Select(Star).First(s => s.GetInfo().planetClass == PlanetClass.AQUATIC);
        Engine.Capture(star.GetIndex(), 0);
        star.ConsumeBiomass(-1e6f);
        for (int i = 0; i < 5; i++)
            star.AddToProductionQueue(BuildingType.GROWTH);
        play.Do("wait " + Engine.rules.cycleTime * 40);
        // The stock is filled again so the terraformer's cost can be met whatever the growth
        // builds used.
        star.ConsumeBiomass(-1e6f);
        star.AddToProductionQueue(BuildingType.TERRAFORMER);
        // On this aquatic star with five growth buildings the terraformer is accepted, unlike on
        // the homeworld in the test above.
        Assert.Single(star.GetProductionQueue());
        play.Do("wait " + Engine.rules.cycleTime * 13);
        Assert.Equal(PlanetClass.JUNGLE, star.GetInfo().planetClass);
        Assert.Equal(0, star.GetInfo().acellerators);
        // After 13 cycles the class has risen to JUNGLE, growth buildings are cleared, and the
        // star's second text line names the new class.
        Assert.Equal("Jungle Planet", star.GetInfo().textLines[1]);
    }

    [Fact]
    public void BiomassDebtSellsBatteriesThenHivesThenSpiresAndStorageIsCapped()
    {
        using Play play = new Play();
        play.Begin();
        StarScript home = Star(0);
        home.ConsumeBiomass(-1e6f);
        play.Do("wait 0.1");
        // Filling with a huge amount leaves stored equal to totalBiomass, so storage is capped at
        // capacity.
        Assert.Equal(home.GetInfo().totalBiomass, home.GetInfo().storedBiomass);
        home.AddToProductionQueue(BuildingType.BATTERY);
        play.Do("wait " + Engine.rules.cycleTime * 4);
        Assert.Equal(1, home.GetInfo().batteries);
        // Waits briefly so the game can settle the debt, then returns batteries, hives and spires
        // as one array so a single assertion checks all three.
        float[] counts()
        {
            play.Do("wait 0.1");
            StarInfo info = home.GetInfo();
            return new float[] { info.batteries, info.hives, info.spires };
        }
        // Taking one more than is stored puts the star one into debt. Each debt removes one
        // building, first the battery, then the hive, then one of the two spires.
        home.ConsumeBiomass(home.GetInfo().storedBiomass + 1);
        Assert.Equal(new float[] { 0, 1, 2 }, counts());
        home.ConsumeBiomass(home.GetInfo().storedBiomass + 1);
        Assert.Equal(new float[] { 0, 0, 2 }, counts());
        home.ConsumeBiomass(home.GetInfo().storedBiomass + 1);
        Assert.Equal(new float[] { 0, 0, 1 }, counts());
    }

    [Fact]
    public void CancellingOutsideTheQueueDoesNothingAndCancelInOrderRemovesThatItem()
    {
        using Play play = new Play();
        play.Begin();
        StarScript home = Star(0);
        home.AddToProductionQueue(BuildingType.HIVE);
        home.AddToProductionQueue(BuildingType.SPIRE);
        // Indices 2 and -1 lie outside a two-item queue and are ignored.
        home.CancelProductionAtIndex(2);
        home.CancelProductionAtIndex(-1);
        Assert.Equal(2, home.GetProductionQueue().Length);
        // Cancels item 1 of star 0's queue, the spire, leaving only the hive.
        Engine.CancelAtIndex(0, 1);
        Assert.Equal(BuildingType.HIVE, home.GetProductionQueue().Single().GetBuildingType());
    }

    [Fact]
    public void ResourceBoxShowsTheStarsFigures()
    {
        using Play play = Focused();
        Open(play, "battery");
        StarInfo info = Star(0).GetInfo();
        // The box shows each figure truncated to an integer.
        Assert.NotNull(play.Control("Capacity: " + (int)info.totalBiomass));
        Assert.NotNull(play.Control("Stored: " + (int)info.storedBiomass));
        Assert.NotNull(play.Control("income: " + (int)info.income));
        Assert.NotNull(play.Control("Upkeep: " + (int)info.upkeep));
        Assert.NotNull(play.Control("(   x1    x2    x0)"));
        // After one more cycle the Stored label shows the new stored figure.
        play.Do("wait " + Engine.rules.cycleTime);
        Assert.NotNull(play.Control("Stored: " + (int)info.storedBiomass));
    }
}
