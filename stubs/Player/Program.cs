// Stand-in for the engine's player program. It plays the engine's part and no more: it loads the
// scene named on the command line (default "Title") through the engine stand-in's scene loading,
// then steps frames, each taking its frame time in real time as on a device (the game's work off the
// main loop, such as parsing masters on the thread pool, goes on meanwhile), until the loop has
// nothing left to run, the game quits, or the frame limit passes; then it closes as the engine
// does (OnApplicationQuit). The engine's log (Debug) goes to the console.
// Usage: Player [scene] [--frames N]
using System;
using System.Reflection;
using UnityEngine;

internal static class Program
{
    private static int Main(string[] args)
    {
        string scene = "Title";
        int maxFrames = 600;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--frames" && i + 1 < args.Length) maxFrames = int.Parse(args[++i]);
            else scene = args[i];
        }

        // The game's assembly holds the scenes' root components; load it so the engine can find them.
        Assembly.Load("Landetix");

        // The game server answers the SDK's native calls from here on.
        SakashoServer.Install();
        // The event server answers the game's web API at BOUMARU_ENDPOINT.
        BoumaruServer.Start();

        Application.LoadLevel(scene);
        int frames = 0;
        var clock = System.Diagnostics.Stopwatch.StartNew();
        double due = 0;
        do
        {
            PlayerLoop.Step();
            frames++;
            due += Time.deltaTime;
            double wait = due - clock.Elapsed.TotalSeconds;
            if (wait > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(wait));
        }
        while (frames < maxFrames && !PlayerLoop.IsIdle && !PlayerLoop.QuitRequested);

        bool quit = PlayerLoop.QuitRequested;
        PlayerLoop.Pause(true); // leaving the game, as on a device: the app goes to the background first
        Application.Quit(); // the player closes: scripts get OnApplicationQuit
        Console.WriteLine($"[Player] scene '{Application.loadedLevelName}' after {frames} frames ({Time.time:F2} s of game time)"
                          + (quit ? ", the game quit." : PlayerLoop.IsIdle ? ", nothing left to run." : ", frame limit reached."));
        return 0;
    }
}
