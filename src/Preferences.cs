using UniRx;
using UnityEngine;

/// <summary>
/// Light and sound switches, on by default and kept in PlayerPrefs.
/// </summary>
public static class Preferences
{
    public static BoolReactiveProperty lightEnabled = keep("light");
    public static BoolReactiveProperty soundEnabled = keep("sound");

    private static BoolReactiveProperty keep(string key)
    {
        var p = new BoolReactiveProperty(PlayerPrefs.GetInt(key, 1) == 1);
        p.Subscribe(b => PlayerPrefs.SetInt(key, b ? 1 : 0));
        return p;
    }
}
