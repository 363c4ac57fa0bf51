using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

// The start: one game instance, frames in real time, one typed command a line from standard input.
public static class Program
{
    public static void Main()
    {
        BlockingCollection<string> lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        Game game = new Game(Console.Out);
        Stopwatch clock = Stopwatch.StartNew();
        double next = 0;
        Action frameOnTime = () =>
        {
            next += Game.FrameTime;
            int ahead = (int)((next - clock.Elapsed.TotalSeconds) * 1000);
            if (ahead > 0)
                Thread.Sleep(ahead);
            game.Frame();
        };
        game.runFor = seconds =>
        {
            for (float t = 0; t < seconds; t += Game.FrameTime)
                frameOnTime();
        };
        while (true)
        {
            if (lines.TryTake(out string command))
            {
                if (!game.Do(command))
                    break;
            }
            else if (lines.IsCompleted)
                break;
            else
                frameOnTime();
        }
        Console.Out.Flush();
        Environment.Exit(0);
    }
}
