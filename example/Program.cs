// The start: plays Unity's part (the first scene's objects and the frame loop) and the game's
// server (through the KBEngine stand-in); the game's own code does the rest.
using System;
using System.Collections.Generic;
using KBEngine;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main()
    {
        // Every step is both printed and kept, so the checks after the frame loop can look for it.
        var steps = new List<string>();
        Action<string> step = s => { steps.Add(s); Console.WriteLine(s); };
        // Subscribed before the Logo object exists, so the load of Login is seen; the Client
        // component is made only when Login loads.
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            step("scene loaded: " + scene.name);
            if (scene.name == "Login")
            {
                step("server address kept: " + PlayerPrefs.GetString("ServerIp") + " (nothing connects to it)");
                new GameObject("Client").AddComponent<Client>();
            }
        };
        // Answers go through Server.Post rather than at once; KBEngine.Event.processOutEvents
        // delivers them through Server.ProcessPosted on a later frame.
        Server.OnCall += call =>
        {
            if (call.Method == "login")
            {
                step("guest account: " + PlayerPrefs.GetString("AccountID"));
            }
            step("client sent: " + call);
            if (call.Method == "reqServerTime")
            {
                // The server time is the number of seconds since the Unix epoch, as a double.
                Server.Post(() => Server.Call(call.Entity, "OnServerTime", (DateTime.UtcNow - DateTime.UnixEpoch).TotalSeconds));
            }
            else if (call.Method == "reqJoin")
            {
                Server.Post(() => step("player: " + Server.Create("LobbyAvatar", LobbyData.Properties(ServerTime.Tick), player: true).className));
            }
        };

        new GameObject("Logo").AddComponent<Logo>();
        // Runs until Tutorial is the active scene or 600 frames have passed, so a stalled flow
        // still ends and the checks below report it.
        for (int frame = 0; frame < 600 && SceneManager.GetActiveScene().name != "Tutorial"; frame++)
        {
            Engine.Frame();
        }

        // Each expected text only has to begin some recorded step, in any order; the first one
        // missing gives exit code 1.
        foreach (var expected in new[] { "scene loaded: Login", "server address kept", "guest account", "client sent: baseCall Account(1).reqServerTime", "client sent: baseCall Account(1).reqJoin", "player: LobbyAvatar", "scene loaded: Tutorial" })
        {
            if (!steps.Exists(s => s.StartsWith(expected)))
            {
                Console.WriteLine("missing step: " + expected);
                return 1;
            }
        }
        Console.WriteLine("final scene: " + SceneManager.GetActiveScene().name);
        return 0;
    }
}
