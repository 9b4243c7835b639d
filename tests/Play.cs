using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A test of the game as the start builds and drives it, with PlayerPrefs cleared for it and put back after it.
/// </summary>
public abstract class Play : IDisposable
{
    static readonly string prefs = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
    readonly string[] saved = File.Exists(prefs) ? File.ReadAllLines(prefs) : null;
    protected Game game;
    protected UI ui => game.ui;
    protected GameMode mode => ui.gameCanvasGroup.GetComponent<GameMode>();

    protected Play()
    {
        PlayerPrefs.DeleteAll();
        load();
    }

    protected void load()
    {
        game = Scene.build();
        Player.Frame();
    }

    protected static void run(params string[] lines)
    {
        foreach (var line in lines) Program.run(line);
    }

    protected static void openItem(int i) => run("click play", "wait 1.1", "click item" + i, "wait 1.1");

    protected static GameObject find(string name) => GameObject.Find(name);

    protected GameObject lockOf(int i) => IxbeVel.findChildObj(ui.btnList[i].transform, "iconLock");

    // Whether a pointer at x y reaches the object, through its raycast filters.
    protected static bool hits(GameObject target, float x, float y) =>
        ExecuteEvents.Execute<IPointerClickHandler>(target, new PointerEventData { position = new Vector2(x, y) }, (h, e) => { });

    protected static string output(Action action)
    {
        var old = Console.Out;
        var text = new StringWriter();
        Console.SetOut(text);
        try { action(); }
        finally { Console.SetOut(old); }
        return text.ToString();
    }

    public void Dispose()
    {
        Preferences.soundEnabled.Value = Preferences.lightEnabled.Value = true;
        if (saved == null) PlayerPrefs.DeleteAll();
        else File.WriteAllLines(prefs, saved);
    }
}
