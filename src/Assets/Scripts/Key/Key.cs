using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class Key : MonoBehaviour {
    public Colors color;

    //Picked up when Gruv walks onto it carrying none: it rides at his key node
    private void OnTriggerEnter(Collider other) {
        if (other.CompareTag("Player") && Gruv.instance.key == null) {
            Gruv.instance.key = this;
            transform.parent = Gruv.instance.keyNode;
            transform.localPosition = Vector3.zero;
        }
    }

    public void Hide() {
        gameObject.SetActive(false);
    }
}
