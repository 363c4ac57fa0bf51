using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;

// One game instance: the scene that GameScene builds, its frames, and the typed commands.
public class Game
{
    /// <summary>
    /// One frame is 1/30 s, about 33 ms; every run of frames steps the scene by this fixed time.
    /// </summary>
    public const float FrameTime = 1f / 30f;

    // The names the scripts ask Input for, on keys and the mouse (Unity keeps this in its Input Manager).
    private static readonly string[,] ButtonKeys =
    {
        { "select", "mouse 0" }, { "Fire1", "mouse 0" }, { "Overview", "o" }, { "next", "n" }, { "prev", "p" },
        { "focus", "f" }, { "chat", "return" }
    };

    private readonly TextWriter output;
    private List<GUIControl> shown = new List<GUIControl>();
    private readonly Stopwatch clock = Stopwatch.StartNew();
    private double nextFrameAt;
    // The start runs in real time; the tests run the frames at once.
    private bool realTime;

    public Game(TextWriter output)
    {
        this.output = output;
        for (int i = 0; i < ButtonKeys.GetLength(0); i++)
            Input.buttons[ButtonKeys[i, 0]] = ButtonKeys[i, 1];
        Input.axes["Horizontal"] = new[] { "left", "right" };
        Input.axes["Vertical"] = new[] { "down", "up" };
        // Static state is cleared before building, so a game made after another in the same
        // process starts from an empty scene and no registered rects.
        Network.Disconnect();
        HelperClasses.UI.registeredRects.Clear();
        Scene.Clear();
        Application.levelBuilder = GameScene.Build;
        GameScene.Build(0);
    }

    public void Frame()
    {
        Scene.RunFrame(FrameTime);
    }

    // Runs a frame when the clock reaches it, at the fixed rate.
    public void FrameOnTime()
    {
        // The target time moves on one frame, but never falls more than a frame behind the clock.
        // Frames missed while late are dropped, not run in a burst. Example: target 1.0 s and
        // clock 2.0 s give max(1.033, 1.967) = 1.967, so this frame runs without sleeping.
        nextFrameAt = Math.Max(nextFrameAt + FrameTime, clock.Elapsed.TotalSeconds - FrameTime);
        // Whole milliseconds, truncated; zero or negative means the frame is due now.
        int ahead = (int)((nextFrameAt - clock.Elapsed.TotalSeconds) * 1000);
        if (ahead > 0)
            Thread.Sleep(ahead);
        Frame();
    }

    // From now on waits let the game run in real time.
    public void InRealTime()
    {
        realTime = true;
    }

    // Lets the game run this many seconds.
    private void RunFor(float seconds)
    {
        // Frame time is added up as a float, so rounding can give one frame more than seconds ×
        // 30.
        for (float t = 0; t < seconds; t += FrameTime)
        {
            if (realTime)
                FrameOnTime();
            else
                Frame();
        }
    }

    // Carries out one command, then runs a frame. Returns false at quit.
    public bool Do(string line)
    {
        // The command is split from the rest only once, so "type" and "key" get the rest with its
        // spaces intact.
        string[] words = line.Trim().Split(' ', 2);
        string rest = words.Length > 1 ? words[1] : "";
        string[] args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words[0])
            {
                case "quit":
                    return false;
                case "screen":
                    // The listing is kept, so a later "click n" hits the control numbered here
                    // even after the GUI has drawn again.
                    shown = GUI.lastPass;
                    for (int i = 0; i < shown.Count; i++)
                        output.WriteLine(i + " " + shown[i]);
                    break;
                case "objects":
                    Objects();
                    break;
                // This guarded case must stay above the plain "click": one word is an index into
                // the last screen listing, two words are coordinates.
                case "click" when args.Length == 1:
                    Rect r = shown[int.Parse(args[0])].rect;
                    GUI.Click(r.x + r.width / 2, r.y + r.height / 2);
                    break;
                case "click":
                    GUI.Click(Number(args[0]), Number(args[1]));
                    break;
                case "move":
                    // Commands count y from the top, while Input.mousePosition counts from the
                    // bottom, hence the flip.
                    Input.mousePosition = new Vector3(Number(args[0]), Screen.height - Number(args[1]), 0);
                    break;
                case "type":
                    GUI.Type(rest);
                    break;
                case "key":
                    Input.TapKey(rest);
                    break;
                case "hold":
                    float seconds = Number(args[1]);
                    Input.PressKey(args[0]);
                    RunFor(seconds);
                    Input.ReleaseKey(args[0]);
                    break;
                case "wait":
                    RunFor(Number(args[0]));
                    break;
                case "":
                    break;
                default:
                    output.WriteLine("unknown command: " + line);
                    break;
            }
        }
        // A typo in a command (a missing or wrong number, a control not on the last screen) is only reported.
        catch (Exception e) when (e is FormatException || e is OverflowException || e is IndexOutOfRangeException || e is ArgumentOutOfRangeException)
        {
            output.WriteLine("bad command: " + line);
        }
        // Every command except quit, including empty, unknown and bad ones, is followed by exactly
        // one frame.
        Frame();
        return true;
    }

    private static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    private void Objects()
    {
        int n = 0;
        foreach (GameObject go in Scene.objects)
        {
            // Only objects with a collider are listed, the ones a select click can hit; y is
            // printed from the top, matching "click" and "move".
            if (go.GetComponent<Collider>() == null)
                continue;
            StarScript star = go.GetComponent<StarScript>();
            Vector3 p = Camera.main.WorldToScreenPoint(go.transform.position);
            bool visible = p.z > 0 && p.x >= 0 && p.x < Screen.width && p.y >= 0 && p.y < Screen.height;
            output.WriteLine(n++ + " " + (star != null ? star.GetName() : go.name) + " " + (visible ? (int)p.x + " " + (int)(Screen.height - p.y) : "off screen"));
        }
    }
}
