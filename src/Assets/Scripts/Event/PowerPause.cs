using UnityEngine;

//Holds the events of the trigger on its object for its pause, then fires them
public class PowerPause : MonoBehaviour {
    public float pause = 1;

    private EventHolder events;
    private float triggerAt;

    public void Trigger(EventHolder events) {
        this.events = events;
        triggerAt = Time.time + pause;
    }

    private void Update() {
        if (events != null && Time.time >= triggerAt) {
            EventHolder held = events;
            events = null;
            held.ForceTrigger();
        }
    }
}
