// Stand-in for Unity's Android bridge (AndroidJavaClass, AndroidJavaObject) and for the Java side that
// VSharedPreferences reaches through it: the player's current activity and com.nv.mylibrary.Clazz, as small classes
// under their Java names.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        internal object target;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        readonly Type type;

        public AndroidJavaClass(string className) => type = Type.GetType(className, true);

        public T GetStatic<T>(string fieldName) => wrap<T>(type.GetField(fieldName).GetValue(null));

        public T CallStatic<T>(string methodName, params object[] args) =>
            wrap<T>(type.GetMethod(methodName).Invoke(null, args.Select(a => a is AndroidJavaObject o ? o.target : a).ToArray()));

        static T wrap<T>(object value) => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject { target = value } : (T)value;
    }
}

namespace android.app
{
    public class Activity
    {
        public readonly Dictionary<string, string> preferences = new Dictionary<string, string>();
    }
}

namespace com.unity3d.player
{
    public static class UnityPlayer
    {
        public static readonly android.app.Activity currentActivity = new android.app.Activity();
    }
}

namespace com.nv.mylibrary
{
    public static class Clazz
    {
        public static string getVar(android.app.Activity activity, string key) =>
            activity.preferences.TryGetValue(key, out var value) ? value : "";
    }
}
