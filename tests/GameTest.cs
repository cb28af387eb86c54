using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameDefination;
using KBEngine;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty world with the shipped tables loaded; the test plays Unity's
/// scene and the game's server through the stand-ins.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected GameTest()
    {
        Engine.Reset();
        Application.platform = RuntimePlatform.LinuxPlayer;
        ServerTime.SetTime(1000000);
        ClearGameData();
        GameData.Init();
    }

    public void Dispose()
    {
        Engine.Reset();
    }

    protected static void ClearGameData()
    {
        GameData.Item.Clear();
        GameData.Spell.Clear();
        GameData.Role.Clear();
        GameData.ItemUseCondition.Clear();
        GameData.SpellUseCondition.Clear();
    }

    protected static void Frames(int count = 1)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Frame();
        }
    }

    /// <summary>What a scene object holds in a field, whatever its access, on its type or a base type.</summary>
    protected internal static T Field<T>(object target, string name)
    {
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            var field = type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            if (field != null)
            {
                return (T)field.GetValue(target);
            }
        }
        throw new MissingFieldException(target.GetType().FullName, name);
    }

    /// <summary>The calls the client sent to the server under this method name.</summary>
    protected static List<ServerCall> Calls(string method)
    {
        return Server.Calls.Concat(Server.Sent).Where(c => c.Method == method).ToList();
    }

    /// <summary>The LobbyAvatar made the player, with the host's lobby data and these changes.</summary>
    protected static LobbyAvatar LobbyPlayer(params (string name, object value)[] changes)
    {
        var properties = LobbyData.Properties(ServerTime.Tick);
        foreach (var change in changes)
        {
            properties[change.name] = change.value;
        }
        return (LobbyAvatar)Server.Create("LobbyAvatar", properties, player: true);
    }

    /// <summary>A scene object: a new GameObject with the component, its fields filled as a scene holds them.</summary>
    protected static T Put<T>(string name = null) where T : Component
    {
        return new GameObject(name ?? typeof(T).Name).AddComponent<T>();
    }
}
