/*
 * When the player enters, shows the credits object, makes Gruv inactive and fires the attached
 * events.
 */
using UnityEngine;

public class EnterCredits : MonoBehaviour 
{
    public GameObject credits;

    public EventHolder events;

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            credits.SetActive(true);
            Gruv.SetInactive(true);
            events.Trigger(this);
        }
    }
}
