/*
 * Fires its events when the player enters the trigger box; with triggerOnce only the first entry
 * counts, otherwise every entry does.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class EventTrigger : MonoBehaviour {
    [SerializeField]
    private EventHolder events;

    private bool isTriggered;

    [SerializeField]
    private bool triggerOnce = true;

    private void OnTriggerEnter(Collider other) {
        if (other.CompareTag("Player")) {
            if (!(isTriggered && triggerOnce)) {
                isTriggered = true;
                events.Trigger(this);
            }
        }
    }
}
