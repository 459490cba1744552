/*
 * When the player enters this trigger holding a key of the matching color, the key is consumed, an
 * unlock sound plays and the linked events fire.
 */
using UnityEngine;

public class LockTrigger : MonoBehaviour
{
    [SerializeField] private Colors color = default;
    [SerializeField] private EventHolder events = default;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player") && Gruv.instance.key != null && Gruv.instance.key.color == color)
        {
            Gruv.instance.key.Hide();
            // Clearing the held key uses it up, so it cannot open another lock.
            Gruv.instance.key = null;

            AudioManager.PlaySound("Unlock");

            events.Trigger(this);
        }
    }
}
