using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Billing;
using KWAds.Ads;
using KWGameSettings.GameSettings;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a new engine: no objects, a zero clock, no preferences, no static listeners left by the
/// test before, and a store that answers unpaid. Any error the game logs fails the test.
/// </summary>
public abstract class GameTest : IDisposable
{
    private readonly StringWriter m_log = new StringWriter();
    private readonly TextWriter m_console = Console.Out;

    protected GameTest()
    {
        Engine.Reset();
        foreach (FieldInfo field in typeof(GameScreenManager).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            .Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsInitOnly))
        {
            field.SetValue(null, null);
        }
        YAdsController.skipLevel = YAdsController.doubleRewards = false;
        typeof(GameScreen).GetField("s_failed", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        BillingStore.AnswerPaid(false);
        Console.SetOut(m_log);
    }

    public void Dispose()
    {
        Console.SetOut(m_console);
        Assert.True(Engine.ErrorCount == 0, Log);
    }

    protected string Log => m_log.ToString();

    protected static GameSettings Settings => Ellavio.GetGameSettings();

    protected static AdsManager Ads => KWCore.Umbrella.Instance.Ads;

    /// <summary>
    /// Boots as the host does, with the progress a player saved before.
    /// </summary>
    protected static void Boot(int world = 0, int level = 0)
    {
        PlayerPrefs.SetInt("level_world", world);
        PlayerPrefs.SetInt("level_stage", level);
        Engine.Start(typeof(GameScreenManager).Assembly);
    }

    protected static void Frame()
    {
        Engine.Frame(1f / 30f);
    }

    protected static void Wait(float seconds)
    {
        Engine.Wait(seconds);
    }

    protected static T Find<T>() where T : Component
    {
        return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
    }

    /// <summary>
    /// An object of the view by its path of names from a root, hidden ones too.
    /// </summary>
    protected static GameObject View(string path)
    {
        string[] names = path.Split('/');
        Transform found = Engine.RootObjects.First(o => o.name == names[0]).transform;
        foreach (string name in names.Skip(1))
        {
            found = Enumerable.Range(0, found.childCount).Select(found.GetChild).First(c => c.gameObject.name == name);
        }
        return found.gameObject;
    }

    protected static string Text(string path)
    {
        return View(path).GetComponent<UnityEngine.UI.Text>().text;
    }

    protected int Count(string logLine)
    {
        return Log.Split('\n').Count(l => l.Contains(logLine));
    }

    /// <summary>
    /// Puts a provider in the ads manager's place for one kind of ad, as a network would serve it.
    /// </summary>
    protected static void Serve(string providerField, AdsProviderBase provider)
    {
        typeof(AdsManager).GetField(providerField, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Ads, provider);
    }
}
