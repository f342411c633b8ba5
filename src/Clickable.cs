/*
 * Makes the Image on this object ignore clicks on pixels whose alpha is below alphaThreshold.
 */
using UnityEngine;
using UnityEngine.UI;
public class Clickable : MonoBehaviour
{
    public float alphaThreshold = 0.1f;

    void Start()
    {
        GetComponent<Image>().alphaHitTestMinimumThreshold = alphaThreshold;
    }
}
