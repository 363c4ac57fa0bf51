/*
 * Runs one game from standard input. A background thread queues each line as it is read. The main
 * loop runs a queued line as a command, stops once input has ended and the queue is empty, and
 * otherwise runs one frame. A command for which Do returns false also ends the run.
 */
using System;
using System.Collections.Concurrent;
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
            // Marking the end lets the loop stop once every line already read has been run.
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        Game game = new Game(Console.Out);
        game.InRealTime();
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
                game.FrameOnTime();
        }
        Console.Out.Flush();
        Environment.Exit(0);
    }
}
