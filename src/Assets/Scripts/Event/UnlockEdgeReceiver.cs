/*
 * When its event fires, unlocks the edge set in its field.
 */
using UnityEngine;

public class UnlockEdgeReceiver : EventReceiver {
    [SerializeField]
    private Edge edge;

    protected override void OnTrigger() {
        edge.Unlock();
    }
}
