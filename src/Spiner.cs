using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One spinner of the play screen: its body, its sound and its LEDs.
/// </summary>
public class Spiner : MonoBehaviour
{
    public Rigidbody2D rigid;
    public AudioSource snd;
    public List<GameObject> ledList;
}
