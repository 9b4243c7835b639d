/*
 * Offers a static lookup of a named GameObject under a transform.
 */
using System.Linq;
using UnityEngine;
using UniRx;

public class IxbeVel : MonoBehaviour
{
    //найти ребенка на сцене
    public static GameObject findChildObj(Transform trans, string name)
    {
        // Inactive objects and trans itself are searched too; returns null when nothing matches.
        var ch = trans.GetComponentsInChildren<Transform>(true).FirstOrDefault(x => x.name == name); 
        return (ch) ? ch.gameObject : null;
    }
}
