/*
 * Forwards the renderer's visibility changes into two signal lists, one fired on becoming visible
 * and one on becoming invisible.
 */
using UnityEngine;

[AddComponentMenu("Small Actions/BecameVisible")]
public class BecameVisible : MonoBehaviour
{
    public SignalSender onVisibleSignals;
    public SignalSender onInvisibleSignals;

    void OnBecameVisible()
    {
        onVisibleSignals.SendSignals(this);
    }

    void OnBecameInvisible()
    {
        onInvisibleSignals.SendSignals(this);
    }
}
