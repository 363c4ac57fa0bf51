/*
 * Checks multiplayer behaviour end to end, mostly by starting two separate game processes through
 * TwoPlayers.Run, each fed a semicolon-separated script, and searching the text each process
 * printed. Two tests instead drive one in-process instance through Play, with no server to reach.
 * Printed screens are found by their "\n0 " boundary, so LastScreen and the splits pick out the
 * output of a script's "screen" commands in the order they ran.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Join, ready and begin, chat, a player leaves: two instances on one machine.
public class NetworkTests
{
    private static string LastScreen(string output)
    {
        // Takes the text from the last "\n0 " onward; with no such boundary LastIndexOf gives -1
        // and Substring throws, so every caller's script must print a screen.
        return output.Substring(output.LastIndexOf("\n0 "));
    }

    [Fact]
    public void JoinListsBothPlayersInBothLobbies()
    {
        (string host, string client) = TwoPlayers.Run("wait 6; screen; wait 4",
            "wait 1; click 316 30; type Bob; wait 0.3; click 436 30; wait 2; screen; wait 3");
        // The lobby list must match on both peers: the host's name in the row at y 30, and the
        // name the client typed in the row at y 60.
        foreach (string output in new[] { host, client })
        {
            string lobby = LastScreen(output);
            Assert.Matches("Label \"Player \\(lol\\)\" 30 30", lobby);
            Assert.Matches("Label \"Bob\" 30 60", lobby);
        }
        Assert.Contains("Connected to server", client);
    }

    [Fact]
    public void JoinWithNoServerLogsAndStaysInTheMenu()
    {
        using Play play = new Play();
        play.Click("Join");
        play.Do("wait 0.5");
        // Half a second of game time is enough for the failed attempt to be logged; the Host
        // button and a Disconnected peer type show the menu was kept.
        Assert.Contains("Could not connect to server", play.log.ToString());
        Assert.NotNull(play.Control("Host", "Button"));
        Assert.Equal(NetworkPeerType.Disconnected, Network.peerType);
    }

    [Fact]
    public void BeginWaitsForReadyThenBothGetTheSameFieldAndOwnHomeworlds()
    {
        (string host, string client) = TwoPlayers.Run(
            "wait 4; click 1185 690; wait 1; screen; wait 3; screen; click 1185 690; wait 4; objects; screen; wait 6",
            "wait 2.5; click 1185 690; wait 9; objects; screen");
        // Element 0 is the text before the first screen, so index 1 is the host's first screen and
        // index 2 its second, where the row at y 60 must be followed by a Toggle that is on.
        string[] hostScreens = host.Split("\n0 ");
        Assert.Contains("Button \"BEGIN\"", hostScreens[1]);
        Assert.Matches("Label \"Player \\(lol\\)\" 30 60 196 30\n\\d+ Toggle \"\" value=on", hostScreens[2]);
        // Keeps only object lines of the form "<number> <name> <x y or off screen>" with no quote
        // in the name, which skips GUI controls; both peers must list the same 200 names in the
        // same order.
        string[] hostStars = Regex.Matches(host, "^\\d+ ([^\"\n]+?) (\\d+ \\d+|off screen)$", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();
        string[] clientStars = Regex.Matches(client, "^\\d+ ([^\"\n]+?) (\\d+ \\d+|off screen)$", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();
        Assert.Equal(200, hostStars.Length);
        Assert.Equal(hostStars, clientStars);
        // Star 0 shows as captured on the host's last screen and star 1 on the client's, and the
        // client must not show the host's star as captured.
        Assert.Contains("Captured " + hostStars[0], LastScreen(host));
        Assert.Contains("Captured " + hostStars[1], LastScreen(client));
        Assert.DoesNotContain("Captured " + hostStars[0], LastScreen(client));
        Assert.Matches(": 0 \\([1-9]\\d* / 4500\\)", LastScreen(client));
    }

    [Fact]
    public void ChatShowsOnBothPeersInLobbyAndInGame()
    {
        (string host, string client) = TwoPlayers.Run(
            "wait 5; click 1185 690; wait 3; key return; wait 0.3; type hi there; wait 0.3; key return; wait 4",
            "wait 0.5; click 900 320; type hello; wait 0.2; click 1215 325; wait 0.5; click 1185 690; wait 7; screen");
        string clientScreen = LastScreen(client);
        Assert.Contains("Label \"Player (lol): hello\"", clientScreen);
        Assert.Contains("Label \"Player (lol): hi there\"", clientScreen);
    }

    [Fact]
    public void ChatIgnoresEmptyMessagesAndFadesAfterTwentySeconds()
    {
        using Play play = new Play();
        play.Host();
        play.Click("Send");
        play.Do("wait 0.1");
        // An empty Send adds no chat line; the later message is still shown at 19 seconds and gone
        // by 20.5, which brackets the fade.
        Assert.Equal(0, GUI.lastPass.Count(c => c.text.StartsWith("Player (lol):")));
        play.Click("", "TextField");
        play.Do("type hello");
        play.Click("Send");
        play.Do("wait 19");
        Assert.NotNull(play.Control("Player (lol): hello"));
        play.Do("wait 1.5");
        Assert.Null(play.Control("Player (lol): hello"));
    }

    [Fact]
    public void ALeaverIsCleanedUpAndTheServerGoingSendsClientsToTheMenu()
    {
        (string host, string client) = TwoPlayers.Run(
            "wait 4; click 1185 690; wait 8",
            "wait 0.5; click 1185 690; wait 6; quit");
        Assert.Contains("Clean up after player 1", host);
        Assert.Contains("Abandoning star", host);
        (host, client) = TwoPlayers.Run("wait 4", "wait 5; screen");
        Assert.Contains("Button \"Host\"", LastScreen(client));
    }
}
