using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Assets;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The game as the host starts it: the stand-in server on a free loopback port, the host's scene
/// table, and a new process state. Scenes run on the stand-in player loop.
/// </summary>
public abstract class GameFixture : IDisposable
{
    protected const string SteamId = "76561190000000077";
    private readonly string oldServer = Environment.GetEnvironmentVariable("GAME_SERVER");
    private readonly string oldSteamId = Environment.GetEnvironmentVariable("STEAM_ID");
    protected readonly Server server = new Server(FreePort());

    protected GameFixture()
    {
        TestSetup.NewProcessState();
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        server.Start();
        Environment.SetEnvironmentVariable("GAME_SERVER", server.Url);
        Environment.SetEnvironmentVariable("STEAM_ID", SteamId);
        Program.RegisterScenes();
    }

    public void Dispose()
    {
        server.Stop();
        Environment.SetEnvironmentVariable("GAME_SERVER", oldServer);
        Environment.SetEnvironmentVariable("STEAM_ID", oldSteamId);
    }

    protected ServerUser NewUser(string name)
    {
        return server.State.CreateUser(name, SteamId, "DEU");
    }

    /// <summary>The start up to the main menu's start menu, with the news read.</summary>
    protected static MainMenu OpenMainMenu()
    {
        LoadScene("SplashScreen", () => SceneManager.GetActiveScene().name == "MainMenu");
        MainMenu menu = Existing("MainMenu").GetComponent<MainMenu>();
        RunUntil(() => Active("StartMenu") && !Active("LoadUserInfoWindow"));
        menu.OnNewsWindowOK();
        return menu;
    }

    /// <summary>Loads the scene and runs frames until the condition holds.</summary>
    protected static void LoadScene(string scene, Func<bool> until)
    {
        SceneManager.LoadScene(scene);
        PlayerLoopRunner.RunFrame();
        RunUntil(until);
    }

    protected static void RunUntil(Func<bool> condition, float seconds = 20f)
    {
        Assert.True(PlayerLoopRunner.RunUntil(condition, seconds), "timed out");
    }

    /// <summary>The scene's object of that name or path, active or not; null when there is none. Unlike GameObject.Find it makes no placeholder.</summary>
    protected static GameObject Existing(string path)
    {
        string[] parts = path.Split(new[] { '/' }, 2);
        foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
        {
            Transform found = root.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == parts[0]);
            if (found != null)
                return parts.Length == 1 ? found.gameObject : found.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => PathOf(t, found).EndsWith(parts[1]))?.gameObject;
        }
        return null;
    }

    private static string PathOf(Transform t, Transform root)
    {
        return t == root ? string.Empty : (PathOf(t.parent, root) + "/" + t.name).TrimStart('/');
    }

    protected static bool Active(string path)
    {
        GameObject go = Existing(path);
        return go != null && go.activeInHierarchy;
    }

    protected static string TextOf(string path)
    {
        return Existing(path).GetComponents<UnityEngine.UI.Text>().SingleOrDefault()?.text;
    }

    /// <summary>The exceptions that the game logs while the steps run.</summary>
    protected static List<string> ExceptionsLoggedBy(Action steps)
    {
        var exceptions = new List<string>();
        Action<string, LogType> listener = (text, type) => { if (type == LogType.Exception) exceptions.Add(text); };
        Debug.LogWritten += listener;
        try
        {
            steps();
        }
        finally
        {
            Debug.LogWritten -= listener;
        }
        return exceptions;
    }

    private static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }
}
