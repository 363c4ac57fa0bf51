using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using HelperClasses;
using UnityEngine;
using Xunit;
using static Sights;

// Combat at an enemy star, the fight box, and a taken star that keeps its fleet: this process hosts, a second instance joins.
public class CombatTests
{
    // The fleet counts a game prints when a fleet gets its orders.
    private static string[] FleetCounts(string output) => Regex.Matches(output, @"^\d+$", RegexOptions.Multiline).Select(m => m.Value).ToArray();

    [Fact]
    public void AttackedStarsAreWarnedFoughtLostOrDefendedAndAFleetWithdraws()
    {
        using Play play = new Play();
        Task<string> client = play.BeginWithClient(string.Concat(Enumerable.Repeat("wait 2; screen; ", 14)));
        PlayerScript me = Star(0).GetOwner(), enemy = Star(1).GetOwner();
        Engine.Capture(2, enemy.playerNumber);
        PlanetClass before = Star(2).GetInfo().planetClass;
        Assert.True(play.Until(() => Star(0).GetInfo().hiveDudes >= 60));
        Engine.LaunchShips(0, 5);
        Engine.LaunchShips(0, 50);
        Engine.LaunchShips(0, 5);
        play.Do("wait 0.1");
        play.OpenFleetBox();
        play.Click(play.Tip("Merge with this fleet"), "merge");
        play.Do("wait 0.1");
        Fleet[] fleets = Star(0).GetInfo().GetFleets().Reverse().ToArray();
        Assert.Equal(55f, fleets[1].GetStrength());
        fleets[0].SetOrders(new FleetItinerary(new[] { Star(2).transform }));
        fleets[1].SetOrders(new FleetItinerary(new[] { Star(1).transform }));
        me.ForceSelectStar(1);
        Assert.True(play.Until(() => Star(1).GetInfo().underAttack));
        Engine.rules.cycleTime = 3f;
        Assert.Equal(Engine.rules.maxHivePop, Star(1).GetInfo().hiveDudes);
        Assert.True(Star(1).GetInfo().spireDudes < 2 * Engine.rules.maxSpirePop);
        Assert.Equal(me, Star(2).GetOwner());
        Assert.Equal(before == PlanetClass.BARREN ? before : before - 1, Star(2).GetInfo().planetClass);
        Assert.Equal(0, Star(2).GetInfo().spires);

        play.Do("wait 0.1");
        play.Click(GUI.lastPass.First(c => c.text == "battle"), "fight box");
        play.Do("wait 2.5");
        Assert.Contains(GUI.lastPass, c => c.text.StartsWith("Defender: "));
        Assert.NotNull(play.Control(me.playerName + ": " + (int)fleets[1].GetStrength(), "Label"));
        Assert.True(fleets[1].GetStrength() < 55f);
        play.Click(GUI.lastPass.First(c => c.text == "retreat"), "withdraw");
        Assert.True(play.Until(() => fleets[1].GetAtStar() == Star(0).transform || fleets[1].GetStrength() <= 0));
        Assert.True(play.Until(() => !Star(1).GetInfo().underAttack));
        Assert.Equal(enemy, Star(1).GetOwner());
        play.Do("wait 4");
        play.Dispose();

        string seen = client.Result;
        // The joined game holds the fleets as merged and landed: as many fleets as the host when the orders come, and the merged one fights at 55.
        string hostLog = play.log.ToString();
        Assert.Equal(FleetCounts(hostLog.Substring(hostLog.IndexOf("New Fleet"))), FleetCounts(seen));
        Assert.Contains(Regex.Matches(seen, @"Fleet Took (\S+) damage, now at strength (\S+)"),
            m => System.Math.Abs(float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) + float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture) - 55f) < 0.01f);
        Assert.Contains("Planet at " + Star(1).GetName() + " is under attack!!", seen);
        Assert.Contains("Successfully defended planet at " + Star(1).GetName(), seen);
    }

    // A fleet that takes a star and lands there is gone in both games, so a later order reaches the same fleet in each.
    [Fact]
    public void AFleetThatLandsOnATakenStarLandsInBothGames()
    {
        using Play play = new Play();
        // Every star can keep a small fleet, so the one that takes a neutral star lands.
        Engine.rules.hiveUpkeep = 0f;
        Task<string> client = play.BeginWithClient("wait 12");
        Assert.True(play.Until(() => Star(0).GetInfo().hiveDudes >= 10));
        Engine.LaunchShips(0, 5);
        Engine.LaunchShips(0, 5);
        play.Do("wait 0.1");
        Fleet[] fleets = Star(0).GetInfo().GetFleets();
        fleets[0].SetOrders(new FleetItinerary(new[] { Star(2).transform }));
        Assert.True(play.Until(() => Star(2).GetInfo().hives == 1));
        fleets[1].SetOrders(new FleetItinerary(new[] { Star(3).transform }));
        play.Do("wait 1");
        play.Dispose();
        Assert.Equal(new[] { "2", "1" }, FleetCounts(client.Result));
    }

    // A player leaving a fight: the leaver's star under attack goes neutral and the game goes on.
    [Fact]
    public void AStarLeftWhileUnderAttackGoesNeutral()
    {
        using Play play = new Play();
        Task<string> client = play.BeginWithClient("wait 20");
        PlayerScript enemy = Star(1).GetOwner();
        Assert.True(play.Until(() => Star(0).GetInfo().hiveDudes >= 20));
        Engine.LaunchShips(0, 20);
        play.Do("wait 0.1");
        Star(0).GetInfo().GetFleets()[0].SetOrders(new FleetItinerary(new[] { Star(1).transform }));
        Assert.True(play.Until(() => Star(1).GetInfo().underAttack));
        enemy.KillPlayer();
        play.Do("wait 1");
        Assert.Null(Star(1).GetOwner());
        Assert.DoesNotContain("NullReferenceException", play.log.ToString());
        client.Wait();
    }
}
