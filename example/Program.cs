using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace NorviMex.Example
{
    /// <summary>
    /// Starts the scene named on the command line, then reads one command a line from standard input
    /// until "quit" or the end of input, while the player loop runs in real time.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0 || !Scenes.Names.Contains(args[0]))
            {
                Console.Error.WriteLine("usage: example <scene> [arguments]; scenes: " + string.Join(", ", Scenes.Names));
                return 2;
            }
            Scenes.RegisterAll();
            var commands = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) commands.Add(line);
                commands.CompleteAdding();
            }) { IsBackground = true };

            PlayerLoopStandIn.RealTime = true;
            PlayerLoopStandIn.Boot(args[0]);
            PlayerLoopStandIn.Frame();
            reader.Start();
            var host = new Host();
            while (!PlayerLoopStandIn.QuitRequested)
            {
                if (host.FramesToRun > 0)
                {
                    host.FramesToRun--;
                    PlayerLoopStandIn.Frame();
                }
                else if (commands.TryTake(out string command))
                {
                    if (!host.Execute(command)) break;
                }
                else if (commands.IsCompleted) break;
                else PlayerLoopStandIn.Frame();
            }
            PlayerLoopStandIn.Shutdown();
            return 0;
        }
    }
}
