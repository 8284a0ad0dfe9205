/*
 * Runs the game from a script of commands on standard input. When GAME_SERVER is unset, it starts
 * a GameServer.Server and stores that server's Url in the variable. It then registers one scene
 * builder per SceneTable row, loads scene 0 and runs one frame. After that it passes each line to
 * Execute until input ends, a quit line arrives or Application.QuitRequested is set. Execute
 * dispatches on the first word to advance PlayerLoopRunner frames and keys, call public script
 * methods by reflection, fill input fields or print the active scene's tree. An exception in one
 * command is printed, and the loop goes on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: does the engine's part and no more. It starts the stand-in server (unless GAME_SERVER
/// names one), loads the splash screen and takes commands on standard input, one a line.
/// </summary>
public static class Program
{
    /// <summary>The scenes in build order and the root script that each one starts.</summary>
    public static readonly string[,] SceneTable =
    {
        { "SplashScreen", "MySplashScreen" },
        { "MainMenu", "MainMenu" },
        { "SelectCar", "UpdateCarManager" },
        { "Level", "GameController" },
        { "GameOver", "GameOver" },
        { "Showroom", "EloHighscore" },
    };

    /// <summary>
    /// All script names from SceneTable and from commands are looked up in this assembly first.
    /// </summary>
    private static readonly Assembly game = typeof(Assets.GameSettings).Assembly;

    public static void RegisterScenes()
    {
        // Clearing first keeps each scene to one entry if RegisterScenes runs again.
        SceneManager.Builders.Clear();
        for (int i = 0; i < SceneTable.GetLength(0); i++)
        {
            // The row's values go into loop-local variables so that each lambda captures its own
            // scene and type, not the last row's.
            string scene = SceneTable[i, 0];
            // Assembly.GetType needs the namespace-qualified name, so the unqualified names in
            // SceneTable match only types outside any namespace. A miss gives null, and the error
            // is logged only when the builder runs.
            Type script = game.GetType(SceneTable[i, 1]);
            SceneManager.Builders.Add(new KeyValuePair<string, Action>(scene, () =>
            {
                if (script == null)
                    Debug.LogError("The scene " + scene + " has no script in the build yet");
                else
                    PlayerLoopRunner.AddScript(scene, script);
            }));
        }
    }

    public static int Main(string[] args)
    {
        GameServer.Server server = null;
        // An existing non-empty GAME_SERVER leaves server null, so the Stop at the end is skipped.
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER")))
        {
            server = new GameServer.Server(GameServer.Server.PortFromSettings(), GameServer.ServerState.FromSettings());
            server.Start();
            Environment.SetEnvironmentVariable("GAME_SERVER", server.Url);
        }

        RegisterScenes();
        SceneManager.LoadScene(0);
        PlayerLoopRunner.RunFrame();

        string line;
        // The loop ends when ReadLine returns null at end of input, when a command requests quit,
        // or at the quit check below.
        while (!Application.QuitRequested && (line = Console.ReadLine()) != null)
        {
            try
            {
                Execute(line.Trim());
            }
            catch (Exception e)
            {
                // Invoke wraps a called method's exception in TargetInvocationException, so the
                // inner exception's message is printed instead of the wrapper's.
                Console.WriteLine("error: " + (e is TargetInvocationException ? e.InnerException : e).Message);
            }
            // Execute does nothing for quit; the loop is left here, after Execute has run.
            if (line.Trim() == "quit")
                break;
        }

        server?.Stop();
        return 0;
    }

    private static void Execute(string line)
    {
        string[] words = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with '#' are skipped as comments.
        if (words.Length == 0 || words[0].StartsWith("#"))
            return;
        string rest = words.Length > 1 ? words[1] : string.Empty;
        switch (words[0])
        {
            case "frames":
                // For example, "frames 30" runs up to 30 frames and stops early once a frame
                // requests quit. A missing or non-numeric count makes int.Parse throw, and Main
                // prints the error.
                for (int i = int.Parse(rest); i > 0 && !Application.QuitRequested; i--)
                    PlayerLoopRunner.RunFrame();
                break;
            case "key":
                PlayerLoopRunner.PressKey(Key(rest));
                PlayerLoopRunner.RunFrames(2);
                break;
            case "hold":
                // Unlike key, hold and release run no frames here; a later frames command is
                // needed to advance time.
                PlayerLoopRunner.HoldKey(Key(rest));
                break;
            case "release":
                PlayerLoopRunner.ReleaseKey(Key(rest));
                break;
            case "call":
                Call(rest);
                break;
            case "type":
                // The split into two parts keeps spaces in the typed text, as in "type NameField
                // Ann Lee". Without a text, the field is set to empty.
                string[] target = rest.Split(new[] { ' ' }, 2);
                GameObject field = ActiveObject(target[0]);
                if (field == null)
                    Console.WriteLine("no active object " + target[0]);
                else
                    field.GetComponent<InputField>().text = target.Length > 1 ? target[1] : string.Empty;
                break;
            case "add":
                // The form is "add OBJECT Script". A missing script word throws
                // IndexOutOfRangeException, which Main prints.
                string[] parts = rest.Split(' ');
                Console.WriteLine(PlayerLoopRunner.AddScript(parts[0], ScriptType(parts[1])) == null ? "no object " + parts[0] : "added " + parts[1] + " to " + parts[0]);
                break;
            case "show":
                Show();
                break;
            case "scene":
                Console.WriteLine("scene: " + SceneManager.GetActiveScene().name);
                break;
            case "quit":
                break;
            default:
                Console.WriteLine("unknown command: " + line);
                break;
        }
    }

    private static KeyCode Key(string name)
    {
        // The match ignores case, so "key return" gives KeyCode.Return; an unknown name throws
        // ArgumentException.
        return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
    }

    private static Type ScriptType(string name)
    {
        // Game types come before UnityEngine's, so a game script wins when a name exists in both.
        // Only Component types qualify, whether matched by short or full name.
        Type type = game.GetTypes().Concat(typeof(GameObject).Assembly.GetTypes())
            .FirstOrDefault(t => (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t));
        if (type == null)
            throw new ArgumentException("no script " + name);
        return type;
    }

    /// <summary>call OBJECT Script.Method [args]: as a scene's button calls a public method.</summary>
    private static void Call(string rest)
    {
        string[] parts = rest.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        GameObject go = ActiveObject(parts[0]);
        if (go == null)
        {
            Console.WriteLine("no active object " + parts[0]);
            return;
        }
        // The split is at the last dot, so "Assets.X.Go" gives type "Assets.X" and method "Go".
        // Text with no dot makes Substring(0, -1) throw.
        int dot = parts[1].LastIndexOf('.');
        Type type = ScriptType(parts[1].Substring(0, dot));
        string methodName = parts[1].Substring(dot + 1);
        Component script = go.GetComponents(type).FirstOrDefault();
        string[] args = parts.Length > 2 ? parts[2].Split(' ') : new string[0];
        // Overloads are told apart only by parameter count; among several with the same count, the
        // first returned is used.
        MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
        if (script == null || method == null)
        {
            Console.WriteLine("no " + parts[1] + " on " + parts[0]);
            return;
        }
        // Arguments are converted with the invariant culture, so "1.5" becomes 1.5 for a float
        // parameter whatever the machine's locale.
        object[] values = method.GetParameters().Select((p, i) => Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
        method.Invoke(script, values);
        PlayerLoopRunner.RunFrame();
    }

    /// <summary>The active object of that name or path; unlike GameObject.Find it makes no placeholder.</summary>
    private static GameObject ActiveObject(string path)
    {
        // The match is on the end of the full path, so "Panel/Ok" finds "Canvas/Panel/Ok". The
        // leading "/" stops "Ok" from matching "NotOk". GetComponentsInChildren without
        // includeInactive skips inactive objects, and the first match in hierarchy order wins.
        return SceneManager.GetActiveScene().GetRootGameObjects().SelectMany(g => g.GetComponentsInChildren<Transform>())
            .FirstOrDefault(t => ("/" + PathOf(t)).EndsWith("/" + path))?.gameObject;
    }

    private static string PathOf(Transform t)
    {
        // The path is built from the root down, for example "Canvas/Panel/Ok".
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    /// <summary>The active objects, each with its text where it shows one.</summary>
    private static void Show()
    {
        foreach (GameObject go in SceneManager.GetActiveScene().GetRootGameObjects().Where(g => g.activeInHierarchy))
            ShowTree(go.transform, string.Empty);
    }

    private static void ShowTree(Transform t, string indent)
    {
        // An inactive object hides its whole subtree, so its children are never visited.
        if (!t.gameObject.activeInHierarchy)
            return;
        // GetComponents, not GetComponent: on a placeholder GetComponent would add what it asks for.
        string text = t.GetComponents<InputField>().FirstOrDefault()?.text ?? t.GetComponents<Text>().FirstOrDefault()?.text ?? t.GetComponents<TMP_Text>().FirstOrDefault()?.text;
        // Newlines become " | " so each object stays on one output line; objects with no text
        // print just their name.
        Console.WriteLine(indent + t.name + (string.IsNullOrEmpty(text) ? string.Empty : ": " + text.Replace("\n", " | ")));
        foreach (Transform child in t)
            ShowTree(child, indent + "  ");
    }
}
