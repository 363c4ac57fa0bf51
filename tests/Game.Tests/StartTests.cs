/*
 * Checks single-player startup with one in-process Play per test: the menu over its turning fake
 * field, hosting and the lobby, settings kept in a preferences file, and the star field made by
 * BEGIN. Assertions read the controls of the last GUI pass, the scene's objects and components,
 * and the captured log.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HelperClasses;
using UnityEngine;
using Xunit;

// Main menu, host a game, player settings, star field and homeworld.
public class StartTests
{
    [Fact]
    public void MainMenuShowsLogoHostJoinAndTheAddressOverATurningFakeField()
    {
        using Play play = new Play();
        Assert.NotNull(play.Control("logo", "Label"));
        Assert.NotNull(play.Control("Host", "Button"));
        Assert.NotNull(play.Control("Connect to IP...", "Label"));
        Assert.NotNull(play.Control("127.0.0.1", "TextField"));
        Assert.NotNull(play.Control("Join", "Button"));
        // There is one FakeStar clone for each of numInFakeField, and two seconds later the
        // camera's rotation has changed.
        Assert.Equal(play.Find<Stars>().numInFakeField, Scene.objects.Count(o => o.name == "FakeStar(Clone)"));
        Quaternion before = play.Find<SpaceCamOrbit>().transform.rotation;
        play.Do("wait 2");
        Assert.NotEqual(before.y, play.Find<SpaceCamOrbit>().transform.rotation.y);
        // Only the move command's error is asserted; the click and hold before it must not end the
        // run.
        play.Do("click 99");
        play.Do("hold left");
        play.Do("move 3 x");
        Assert.Contains("bad command: move 3 x", play.log.ToString());
    }

    [Fact]
    public void HostingCreatesOwnPlayerListedInTheLobby()
    {
        using Play play = new Play();
        play.Host();
        Assert.True(Network.isServer);
        Assert.Contains("Starting a Server", play.log.ToString());
        PlayerScript me = play.Find<PlayerScript>();
        // The host is player 0, and its name appears both as a Label and as an editable TextField.
        Assert.Equal(0, me.playerNumber);
        Assert.NotNull(play.Control(me.playerName, "Label"));
        Assert.NotNull(play.Control(me.playerName, "TextField"));
        Assert.NotNull(play.Control("BEGIN", "Button"));
        Assert.NotNull(play.Control("Save Settings", "Button"));
        Assert.Equal(3, GUI.lastPass.Count(c => c.kind == "Slider"));
        Assert.NotNull(play.Control("Send", "Button"));
        Assert.Null(play.Control("Host"));
    }

    [Fact]
    public void SavedNameAndColourAreUsedAtTheNextStart()
    {
        // Both Play instances share this file through PlayerPrefs.path, and Dispose disconnects
        // the first, so the second can host again.
        string prefs = Path.GetTempFileName();
        using (Play play = new Play(prefs))
        {
            play.Host();
            play.Click(play.Find<PlayerScript>().playerName, "TextField");
            play.Do("type Alice");
            play.Do("wait 0.1");
            GUIControl red = GUI.lastPass.First(c => c.kind == "Slider");
            // Clicking one pixel in from the first slider's left edge should take red to its low
            // end, so the reloaded colour must have r below 0.05 with green and blue at 1.
            play.Do("click " + (red.rect.x + 1) + " " + (red.rect.y + 5));
            play.Click("Save Settings");
            // The file must already hold the name as soon as Save Settings is clicked, before the
            // instance is disposed.
            Assert.Contains("Alice", File.ReadAllText(prefs));
        }
        using (Play again = new Play(prefs))
        {
            again.Host();
            GUIControl name = again.Control("Alice", "Label");
            Assert.NotNull(name);
            Assert.True(name.colour.r < 0.05f && name.colour.g == 1f && name.colour.b == 1f);
        }
    }

    [Fact]
    public void BeginMakesTheFieldAndAJungleHomeworld()
    {
        using Play play = new Play();
        play.Begin();
        GameEngine engine = play.Find<GameEngine>();
        StarScript[] stars = Enumerable.Range(0, engine.rules.numInField).Select(i => engine.stars.GetStarAtIndex(i)).ToArray();
        Assert.Equal(engine.rules.numInField, stars.Select(s => s.GetName()).Distinct().Count());
        // Star 0 is the host's homeworld: owned by the player, "Jungle Planet" as its second info
        // line, 2 spires and 1 hive, the camera within 20 units, and a Captured button carrying
        // its name.
        StarScript home = stars[0];
        Assert.Equal(play.Find<PlayerScript>(), home.GetOwner());
        Assert.Equal("Jungle Planet", home.GetInfo().textLines[1]);
        Assert.Equal(2, home.GetInfo().spires);
        Assert.Equal(1, home.GetInfo().hives);
        Assert.True((play.Find<SpaceCamOrbit>().transform.position - home.transform.position).magnitude < 20f);
        Assert.NotNull(play.Control("Captured " + home.GetName(), "Button"));
    }

    [Fact]
    public void HyperroadsGoBothWaysWithinDistanceAndCount()
    {
        using Play play = new Play();
        play.Begin();
        GameEngine engine = play.Find<GameEngine>();
        HashSet<PlanetClass> classes = new HashSet<PlanetClass>();
        for (int i = 0; i < engine.rules.numInField; i++)
        {
            StarScript star = engine.stars.GetStarAtIndex(i);
            Transform[] roads = star.GetConnectedTransforms();
            // Each star has at most maxConnections roads, none longer than maxConnectionDistance,
            // and the star at the far end must list this star back.
            Assert.True(roads.Length <= engine.rules.maxConnections);
            foreach (Transform other in roads)
            {
                Assert.True((other.position - star.transform.position).magnitude <= engine.rules.maxConnectionDistance);
                Assert.Contains(star.transform, other.GetComponent<StarScript>().GetConnectedTransforms());
            }
            classes.Add(star.GetInfo().planetClass);
        }
        // Finding more than one planet class shows the field does not give every star the same
        // class.
        Assert.True(classes.Count > 1);
    }
}
