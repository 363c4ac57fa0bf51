using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives one game instance in this process, as a player would, without waiting on the clock.
public class Play : IDisposable
{
    public readonly StringWriter log = new StringWriter();
    public Game game;

    public Play(string prefsFile = null)
    {
        // A fresh temp file for each instance unless a path is given, so saved settings carry over
        // only when asked.
        PlayerPrefs.path = prefsFile ?? Path.GetTempFileName();
        // Console output goes into log, which tests search for messages.
        Console.SetOut(log);
        game = new Game(log);
        Do("wait 0.2");
    }

    public void Dispose()
    {
        // Ends hosting or the connection, so tests that run one after another each start
        // disconnected.
        Network.Disconnect();
    }

    public void Do(string command)
    {
        game.Do(command);
    }

    // Lets the game run, a tenth of a second at a time, until the condition holds; false if it never does.
    public bool Until(Func<bool> condition, float seconds = 60f)
    {
        // Steps game time, not the wall clock. The default allows 60 game seconds.
        for (float t = 0; t < seconds && !condition(); t += 0.1f)
            Do("wait 0.1");
        return condition();
    }

    public GUIControl Control(string text, string kind = null)
    {
        return GUI.lastPass.FirstOrDefault(c => c.text == text && (kind == null || c.kind == kind));
    }

    public GUIControl Tip(string tooltip)
    {
        return GUI.lastPass.FirstOrDefault(c => c.tooltip == tooltip);
    }

    public void Click(string text, string kind = null)
    {
        Click(Control(text, kind), text);
    }

    public void Click(GUIControl c, string what)
    {
        // Fails with the control's name when it is not on screen.
        Assert.True(c != null, "no control \"" + what + "\" on screen");
        Do("click " + (c.rect.x + c.rect.width / 2) + " " + (c.rect.y + c.rect.height / 2));
    }

    public T Find<T>() where T : Component
    {
        return Scene.objects.Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
    }

    public void Host()
    {
        Click("Host");
        Do("wait 0.5");
    }

    // Hosts a small field with quick cycles in real time; a second instance joins with this script and gets ready; then begins.
    public System.Threading.Tasks.Task<string> BeginWithClient(string clientScript)
    {
        // Five stars with long roads and half-second cycles keep a real-time game short.
        Sights.Engine.rules.numInField = 5;
        Sights.Engine.rules.maxConnectionDistance = 1000f;
        Sights.Engine.rules.cycleTime = 0.5f;
        // The client is a separate process running on the wall clock, so this instance must too.
        game.InRealTime();
        Host();
        // The client clicks Join, then clicks ready at the same spot the host later uses for
        // BEGIN.
        System.Threading.Tasks.Task<string> client = TwoPlayers.Start("click 640 650; wait 2; click 1185 690; " + clientScript);
        // Both players must be present and every one ready, within 15 seconds.
        Assert.True(Until(() => Scene.objects.Count(o => o.GetComponent<PlayerScript>() != null) == 2
            && Scene.objects.All(o => o.GetComponent<PlayerScript>() == null || o.GetComponent<PlayerScript>().GetReady()), 15));
        Click("BEGIN");
        Do("wait 1");
        return client;
    }

    public void OpenFleetBox()
    {
        // Matched on both text and tooltip to tell the fleet box button apart from other
        // "military" controls.
        Click(GUI.lastPass.First(c => c.text == "military" && c.tooltip == "THIG"), "fleet box");
        Do("wait 2.5");
    }

    public void Begin()
    {
        Host();
        Click("BEGIN");
        Do("wait 3");
    }
}

public static class Sights
{
    /// <summary>
    /// Throws when no GameEngine is in the scene, for example before Begin.
    /// </summary>
    public static GameEngine Engine => Scene.objects.Select(o => o.GetComponent<GameEngine>()).First(e => e != null);

    public static StarScript Star(int index) => Engine.stars.GetStarAtIndex(index);

    public static int Count(string objectName) => Scene.objects.Count(o => o.name == objectName);

    // Where a player would click to hit this star now.
    public static string At(StarScript star)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(star.transform.position);
        // Screen points count y from the bottom while clicks count from the top.
        return p.x + " " + (Screen.height - p.y);
    }
}
