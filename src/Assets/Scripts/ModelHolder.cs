/*
 * Holds one Animator reference; Level points it at Gruv's model child.
 */
using UnityEngine;

public class ModelHolder : MonoBehaviour {
    public Animator animator;
}
