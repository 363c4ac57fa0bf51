/*
 * Covers the end of a game and faction reputation. The two end tests host with a joined client,
 * lower victoryPercentage to 0.6 and hand stars over with Engine.Capture, then read the host's GUI
 * and the client's screen output. The reputation tests only host and call the PlayerScript methods
 * directly, so their numbers trace the rules: raising one faction lowers the other two by half the
 * amount asked, and every value stays between -100 and 100.
 */
using System.Linq;
using System.Threading.Tasks;
using HelperClasses;
using UnityEngine;
using Xunit;
using static Sights;

// Victory and defeat, faction reputation.
public class EndTests
{
    [Fact]
    public void OwningTheShareWinsLosingEveryStarLosesAndMainMenuStartsOver()
    {
        using Play play = new Play();
        Engine.rules.victoryPercentage = 0.6f;
        Task<string> client = play.BeginWithClient("wait 7; screen; click 640 360; wait 1; screen");
        Engine.Capture(1, 0);
        // Owning stars 0 and 1 is not yet enough to win; capturing star 2 as well is.
        play.Do("wait 1");
        Assert.Null(play.Control("YOU WIN"));
        Engine.Capture(2, 0);
        Assert.True(play.Until(() => play.Control("YOU WIN") != null, 5));
        // The test waits until a single PlayerScript is left before using the main menu.
        Assert.True(play.Until(() => Scene.objects.Count(o => o.GetComponent<PlayerScript>() != null) == 1, 15));
        play.Click("MAIN MENU");
        play.Do("wait 0.5");
        Assert.Equal(NetworkPeerType.Disconnected, Network.peerType);
        play.Host();
        Assert.NotNull(play.Control("BEGIN"));

        // The client's output is split on "\n0 " so each piece is one screen; the second-to-last
        // shows the loss screen, and the last shows the one after the click.
        string[] screens = client.Result.Split("\n0 ");
        Assert.Contains("Label \"YOU LOSE\"", screens[screens.Length - 2]);
        Assert.Contains("Button \"MAIN MENU\"", screens[screens.Length - 2]);
        Assert.Contains("Button \"Host\"", screens[screens.Length - 1]);
    }

    [Fact]
    public void TheHostLosesWhenItHasNoStarsLeft()
    {
        using Play play = new Play();
        Engine.rules.victoryPercentage = 0.6f;
        Task<string> client = play.BeginWithClient("wait 6");
        // Giving the host's only star to the other player leaves the host with none.
        Engine.Capture(0, Star(1).GetOwner().playerNumber);
        Assert.True(play.Until(() => play.Control("YOU LOSE") != null, 5));
        client.Wait();
    }

    [Fact]
    public void RaisingAFactionLowersTheOthersByHalf()
    {
        using Play play = new Play();
        play.Host();
        PlayerScript me = play.Find<PlayerScript>();
        // Raising Amaril by 40 lowers Virali and Kaldor by 20 each.
        me.IncrementReputation(40f, Faction.AMARIL);
        Assert.Equal(40f, me.GetReputation(Faction.AMARIL));
        Assert.Equal(-20f, me.GetReputation(Faction.VIRALI));
        Assert.Equal(-20f, me.GetReputation(Faction.KALDOR));
        // True means the decrement was applied.
        Assert.True(me.DecrementReputation(30f, Faction.AMARIL));
        Assert.Equal(10f, me.GetReputation(Faction.AMARIL));
    }

    [Fact]
    public void ReputationStaysWithinBoundsAndADecrementToTheFloorIsRefused()
    {
        using Play play = new Play();
        play.Host();
        PlayerScript me = play.Find<PlayerScript>();
        me.IncrementReputation(150f, Faction.KALDOR);
        // The raise is capped at 100, but the others fall by 75, half of the 150 asked.
        Assert.Equal(100f, me.GetReputation(Faction.KALDOR));
        Assert.Equal(-75f, me.GetReputation(Faction.VIRALI));
        // A decrement that would reach -100 is refused and changes nothing; 24 is allowed and
        // leaves -99.
        Assert.False(me.DecrementReputation(25f, Faction.VIRALI));
        Assert.Equal(-75f, me.GetReputation(Faction.VIRALI));
        Assert.True(me.DecrementReputation(24f, Faction.VIRALI));
        Assert.Equal(-99f, me.GetReputation(Faction.VIRALI));
        // Kaldor stays at 100, while Amaril falls from -75 by 50 and is held at -100.
        me.IncrementReputation(100f, Faction.KALDOR);
        Assert.Equal(100f, me.GetReputation(Faction.KALDOR));
        Assert.Equal(-100f, me.GetReputation(Faction.AMARIL));
    }
}
