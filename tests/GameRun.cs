using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the game through the example's host, in a fresh world: every static of the game,
/// the stand-ins and the example is set back to its start value first.
/// </summary>
public sealed class GameRun : IDisposable
{
    public readonly Host Host;
    public readonly string Prefs;

    public GameRun(string culture = "en-US", string prefs = null, bool android = false, string scene = "Splash", double wait = 4, Action seed = null)
    {
        ResetStatics();
        Console.SetError(TextWriter.Null);
        CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo(culture);
        // Requests to the game's web addresses go to a closed port on this machine.
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:9");
        Prefs = prefs ?? Path.GetTempFileName();
        if (seed != null)
        {
            PlayerPrefs.Load(Prefs);
            seed();
            PlayerPrefs.Save();
        }
        Host = new Host(Prefs, android);
        Host.Start(scene);
        if (wait > 0) Do("wait " + wait.ToString(CultureInfo.InvariantCulture));
    }

    private static Dictionary<FieldInfo, object> initial;

    // The first run records every static's start value; each run puts them back, with fresh
    // empty collections and a random generator of a fixed seed in place of the shared ones.
    private static void ResetStatics()
    {
        if (initial == null)
        {
            initial = new Dictionary<FieldInfo, object>();
            foreach (var assembly in new[] { typeof(UnityEngine.Engine).Assembly, typeof(Main).Assembly, typeof(Host).Assembly })
                foreach (var type in assembly.GetTypes())
                {
                    if (type.ContainsGenericParameters) continue;
                    RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                    foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsLiteral && !f.IsInitOnly) initial[f] = f.GetValue(null);
                }
        }
        foreach (var pair in initial)
        {
            object value = pair.Value;
            if (value is System.Random) value = new System.Random(0);
            else if (value is IEnumerable && !(value is string) && !(value is Array)) value = Activator.CreateInstance(value.GetType());
            pair.Key.SetValue(null, value);
        }
    }

    /// <summary>Runs the commands; fails on a script error; gives the last answer.</summary>
    public string Do(params string[] commands)
    {
        string answer = string.Empty;
        foreach (var command in commands)
        {
            answer = Host.Command(command);
            Assert.DoesNotContain("error:", answer);
        }
        return answer;
    }

    public string Screen { get { return Do("screen"); } }

    /// <summary>Saved stars of the current version: the given levels' values, -1 (locked) after.</summary>
    public static void SeedStars(params int[] stars)
    {
        var all = new string[30];
        for (int i = 0; i < all.Length; i++) all[i] = i < stars.Length ? stars[i].ToString() : "-1";
        PlayerPrefs.SetString("Stars", string.Join("x", all));
        PlayerPrefs.SetInt("ReleaseVersion", 33);
    }

    /// <summary>From the title through mode select and the group arrows to the level's start screen.</summary>
    public void OpenLevel(int level)
    {
        Do("click Btn_Play", "click Btn_Next");
        for (int g = 0; g < level / 6; g++) Do("click Btn_GroupNext");
        Do("click Btn_Level" + level, "wait 1");
    }

    public void StartLevel(int level)
    {
        OpenLevel(level);
        Do("click Btn_Start");
    }

    public Rigidbody Ball(int index = 0) { return LevelMain.Instance.kugelGOs[index].GetComponent<Rigidbody>(); }

    public void Dispose()
    {
        if (!Host.Ended) Host.End();
    }
}
