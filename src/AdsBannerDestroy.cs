/*
 * Destroys the GameObject this component is on as soon as it wakes.
 */
using UnityEngine;

public class AdsBannerDestroy : MonoBehaviour
{
    public bool isDestroy;
    private void Awake()
    {
        Destroy(gameObject);
    }
}
