/*
 * Fires a serialized list of EventReceivers, first letting a PowerPause component on the
 * triggering behaviour take over.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class EventHolder {
    [SerializeField]
    private List<EventReceiver> events;

    public void Trigger(MonoBehaviour behaviour) {
        PowerPause powerPause = behaviour.GetComponent<PowerPause>();
        if (powerPause != null) {
            powerPause.Trigger(this);
        } else {
            ForceTrigger();
        }
    }

    public void ForceTrigger() {
        if (events == null) return;

        // Receivers run in list order, and null slots are skipped.
        for (int i = 0; i < events.Count; i++) {
            EventReceiver receiver = events[i];

            if (receiver != null) {
                receiver.Trigger();
            }
        }
    }
}

public abstract class EventReceiver : MonoBehaviour {
    protected abstract void OnTrigger();

    /// <summary>
    /// ContextMenu lets this be run by hand from the component's inspector menu.
    /// </summary>
    [ContextMenu("Trigger")]
    public void Trigger() {
        OnTrigger();
    }
}
