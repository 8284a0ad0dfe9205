using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Assets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game keeps its state in singletons, as a running game does; each test starts from a new
/// process state with PlayerPrefs in a temporary folder.
/// </summary>
internal static class TestSetup
{
    [ModuleInitializer]
    internal static void Init()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_DIR", Path.Combine(Path.GetTempPath(), "racing-tests-" + Guid.NewGuid().ToString("N")));
    }

    /// <summary>Forgets the singletons and the loaded PlayerPrefs, as a new process would.</summary>
    internal static void NewProcessState()
    {
        typeof(GameSettings).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(GameStatus).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(PlayerPrefs).GetField("prefs", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Level.Init();
        foreach (Car car in Car.AvailableCars)
        {
            car.IsLocked = true;
            car.CurrentKWLevel = car.CurrentFuelLevel = car.CurrentGripLevel = car.CurrentNitroLevel = car.CurrentMethaneLevel = 0;
        }
        WheelOfFortune.Items = new WheelOfFortuneItem[18];
        MessageBox.IsActive = false;
        typeof(MainMenu).GetField("storeController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        ((System.Collections.IList)typeof(PlayerLoopRunner).Assembly.GetType("UnityEngine.World").GetField("NextFrame", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
    }
}
