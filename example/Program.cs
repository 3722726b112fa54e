// The start: Unity is the host and cannot run here, so this console program plays its part.
// Usage: dotnet run --project example [-- --platform android|web|desktop], then type commands ("help").
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static void Main(string[] _tArgs)
    {
        RuntimePlatform platform = RuntimePlatform.Android;
        int iIndex = Array.IndexOf(_tArgs, "--platform");
        string sPlatform = iIndex >= 0 && iIndex + 1 < _tArgs.Length ? _tArgs[iIndex + 1].ToLowerInvariant() : "android";
        if (sPlatform == "web")
            platform = RuntimePlatform.WindowsWebPlayer;
        else if (sPlatform == "desktop")
            platform = RuntimePlatform.WindowsPlayer;

        Host.Start(platform);
        Console.WriteLine("Started on " + platform + ". Type 'help' for the commands.");

        // Lines are read on their own thread so frames keep running while the user types.
        BlockingCollection<string> qLines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string sLine;
            while ((sLine = Console.ReadLine()) != null)
                qLines.Add(sLine);
            qLines.CompleteAdding();
        }) { IsBackground = true }.Start();

        // The game's Application.Quit() ends the program as the typed "quit" does.
        while (!qLines.IsCompleted && !StandIn.Log.Contains("Quit"))
        {
            string sCommand;
            if (!qLines.TryTake(out sCommand))
            {
                Host.Frame();
                continue;
            }
            if (sCommand.Trim() == "quit")
                break;
            string sOutput = Host.Execute(sCommand);
            if (sOutput.Length > 0)
                Console.WriteLine(sOutput);
        }
        Host.scrptServer.Stop();
    }
}
