/*
 * Reads string values on Android through a Java helper class. init caches the current Unity
 * activity and the helper, and getPreferences calls the helper's static getVar with that activity
 * and a key.
 */
using UnityEngine;

public class VSharedPreferences : MonoBehaviour {

    AndroidJavaObject activity;
    AndroidJavaClass clazz;
    /// <summary>
    /// init
    /// </summary>
    public void init()
    {
        AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        activity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        clazz = new AndroidJavaClass("com.nv.mylibrary.Clazz");
    }
    /// <summary>
    /// возвращает значение по ключу
    /// </summary>
    /// <param name="key">ключ</param>
    /// <returns>возвращает значение</returns>
    public string getPreferences(string key)
    {
        // clazz and activity are set only by init, so init must run first.
        return clazz.CallStatic<string>("getVar", activity, key);
    }
}
