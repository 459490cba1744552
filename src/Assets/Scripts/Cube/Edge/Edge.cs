/*
 * Trigger zones on the cube's faces that move Gruv onto a neighbouring face. The first Edge to
 * update each frame tests Gruv's position against every registered edge box. An enabled edge that
 * contains Gruv, while the cube is idle and transits aren't being ignored, starts Gruv's
 * walk-over, rotates the cube and makes the other edge's side current. The shared ignore flag is
 * set when a transit starts and clears only after Gruv reports arrival and stands outside every
 * edge box, so the arrival edge doesn't fire straight back.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(BoxCollider))]
public class Edge : MonoBehaviour {
    public static HashSet<Edge> edges = null;
    private BoxCollider box;
	private static bool ignoreInside;
    private static bool canDisableIgnore;
    private static int lastCheckedFrame;
    
    public Vector2 rotationDirection;
    public Edge otherEdge;
    public Transform exitNode;


    private bool isInside;

    public static void SetIgnore() {
        ignoreInside = true;
    }

    public static void SetCanDisableIgnore() {
        canDisableIgnore = true;
    }

    private bool isCurrentSide = true;
    public Sides side;

    public bool locked;
    private float? toSetRotation;

    private bool disabled {
        get {
            return locked || !isCurrentSide;
        }
    }
    
    public void SetCurrentSide(Sides side) {
        isCurrentSide = this.side == side;
    }

    public void Unlock() {
        locked = false;
    }

    private void OnEnable() {
        box = GetComponent<BoxCollider>();
        box.isTrigger = true;

        if (edges == null) {
            edges = new HashSet<Edge>();
        }

        if (!edges.Contains(this)) {
            edges.Add(this);
        }
    }

    private void OnDisable() {
        if (edges != null) {
            edges.Remove(this);
        }
    }

    private void Update() {
		//Performance: this code doesn't need to be execute for every edge every frame, so store it on the first one every frame
		if(Time.frameCount != lastCheckedFrame) {
            lastCheckedFrame = Time.frameCount;

            Vector3 pos = Gruv.instance.transform.position;

            bool edgeInProx = false;


            foreach (Edge edge in edges) {
                bool contains = edge.box.bounds.Contains(pos);

                if (!edge.disabled) {
                    edge.isInside = contains;
                } else {
                    edge.isInside = false;
                }

                // Disabled edges still count here, so the ignore flag stays set while Gruv is
                // inside any edge box.
                edgeInProx |= contains;
            }

            if (canDisableIgnore && !edgeInProx) {
                ignoreInside = false;
                canDisableIgnore = false;
            }
        }
        
        if (!ignoreInside && isInside && !CubeMap.instance.IsRotating()) {
			//Set gruv's movement path to change its path in motion
			Gruv.instance.SetRotatingToPos(exitNode.position);
            Gruv.instance.SetNewRotating(CubeMap.instance.transform);

			//Rotate the cube and all the faces to show new gravity
			CubeMap.instance.SetRotation(rotationDirection);
            CubeMap.instance.SetSide(otherEdge.side);
        }

        if (toSetRotation.HasValue) {
            if (toSetRotation.Value < Time.time) {
                toSetRotation = null;
            }
        }
	}
}
