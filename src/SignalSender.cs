/*
 * A serializable list of receivers fired together, each as a coroutine on the sender; onlyOnce
 * limits firing to the first call.
 */
using UnityEngine;

[System.Serializable]
public class SignalSender
{
    private bool hasFired = false;
    public bool onlyOnce;
    public ReceiverItem[] receivers;

    public void SendSignals(MonoBehaviour sender)
    {
        if (!hasFired || !onlyOnce)
        {
            for (int i = 0; i < receivers.Length; i++)
            {
                sender.StartCoroutine(receivers[i].SendWithDelay(sender));
            }
            hasFired = true;
        }
    }
}
