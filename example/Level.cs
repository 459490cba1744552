/*
 * Assembles the whole level in code through three helpers: Create makes each object inactive and
 * records it, Add attaches a component and fills its fields through Set, and Set writes any field
 * by name with reflection. Make lays out the camera, the six-sided cube, Gruv and the triggers
 * that act on him, and wires them to one another as it goes. Build then turns the objects on in
 * the order they were made, so no script's Awake or OnEnable runs before its fields are filled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;

// Builds the level as its scene would: objects made, components added and their serialized fields set
// (private ones too, by name), then every object but the credits is activated.
public class Level {
    public Gruv gruv;
    public AudioManager audioManager;
    public CameraScript cameraScript;
    public CubeMap cube;
    public Edge edge;
    public Edge otherEdge;
    public Key key;
    public LockTrigger lockTrigger;
    public EventTrigger introTrigger;
    public MoveWall wall;
    public GameObject credits;

    /// <summary>
    /// Every object Create makes, in creation order; Build walks this list to activate them.
    /// </summary>
    private readonly List<GameObject> made = new List<GameObject>();

    public static Level Build() {
        Level level = new Level();
        level.Make();
        foreach (GameObject gameObject in level.made) {
            // Activating an object sends Awake and OnEnable to each behaviour on it; credits stays
            // off, so its behaviours are not woken here.
            gameObject.SetActive(gameObject != level.credits);
        }
        return level;
    }

    private void Make() {
        // The curve has two keys, (0,0) and (1,1); the cube and both of Gruv's blends get this
        // same curve object.
        AnimationCurve linear = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

        Add<Inputs>(Create("Inputs"));
        List<AudioManager.Sound> sounds = new List<AudioManager.Sound>();
        foreach (string name in new[] { "RotateWorld", "WakeUp", "Unlock" }) {
            sounds.Add(new AudioManager.Sound { name = name, clip = new AudioClip(name, 1) });
        }
        audioManager = Add<AudioManager>(Create("AudioManager"), ("sounds", sounds));

        GameObject cameraObject = Create("Camera", null, new Vector3(0, 10, -20));
        // Euler(30,0,0) pitches the view down 30 degrees, so forward (0,0,1) becomes about
        // (0,-0.5,0.87).
        cameraObject.transform.localRotation = Quaternion.Euler(new Vector3(30, 0, 0));
        cameraScript = Add<CameraScript>(cameraObject, ("direction", Create("CameraDirection").transform));

        // The cube, 14 across around the origin; each side node stands on its face, its up the face's outside
        Transform cubeNode = Create("Cube").transform;
        Transform[] nodes = new Transform[6];
        // These are indexed like Sides. For example, left (i = 2) is Euler(0,0,90), which turns
        // (0,7,0) into (-7,0,0), and front (i = 4) is Euler(90,0,0), which gives (0,0,7).
        Vector3[] rotations = { new Vector3(0, 0, 0), new Vector3(180, 0, 0), new Vector3(0, 0, 90), new Vector3(0, 0, -90), new Vector3(90, 0, 0), new Vector3(-90, 0, 0) };
        for (int i = 0; i < 6; i++) {
            // (Sides)i names the node; the enum's order is the order of the rotations above and of
            // the fields set on the SideHolder below, so index i is the same face in all three.
            nodes[i] = Create(((Sides)i).ToString()).transform;
            nodes[i].localRotation = Quaternion.Euler(rotations[i]);
            nodes[i].localPosition = nodes[i].rotation * new Vector3(0, 7, 0);
        }
        // SideHolder is a non-public nested type of CubeMap, so it is found and built through
        // reflection; if the name does not match, GetNestedType returns null and CreateInstance
        // throws.
        object sides = Activator.CreateInstance(typeof(CubeMap).GetNestedType("SideHolder", BindingFlags.NonPublic));
        Set(sides, ("up", nodes[0]), ("down", nodes[1]), ("left", nodes[2]), ("right", nodes[3]), ("front", nodes[4]), ("back", nodes[5]));
        // worldSize 14 is twice the 7 that each side node sits from the origin.
        cube = Add<CubeMap>(cubeNode.gameObject, ("sides", sides), ("blendCurve", linear), ("blendDuration", 0.4f), ("worldSize", 14f));

        // Gruv on the top face
        GameObject gruvObject = Create("Gruv", null, new Vector3(0, 7, 0));
        // Key's trigger handler only picks up a key for an object tagged Player.
        gruvObject.tag = "Player";
        // Host finds trigger contacts only for character controllers, so this component is what
        // lets Gruv set off the triggers below.
        gruvObject.AddComponent<CharacterController>();
        Add<ModelHolder>(gruvObject, ("animator", Create("GruvModel", gruvObject.transform).AddComponent<Animator>()));
        AudioSource footsteps = gruvObject.AddComponent<AudioSource>();
        footsteps.clip = new AudioClip("Footsteps", 10);
        Gruv.BlendValues blend = new Gruv.BlendValues { blendCurve = linear, blendCurveY = linear };
        // The key node is a child 2 above Gruv, at world (0,9,0) while he stands at his start; a
        // key that is picked up is reparented to it.
        gruv = Add<Gruv>(gruvObject, ("movementSpeed", 4f), ("movementSpeedBlend", 4f), ("turningSpeed", 8f), ("footsteps", footsteps),
            ("keyNode", Create("KeyNode", gruvObject.transform, new Vector3(0, 2, 0)).transform), ("blendUp", blend), ("blendDown", blend));

        // The intro ends when the trigger at Gruv's start has held its events for its pause
        GameObject intro = Trigger("IntroTrigger", null, new Vector3(0, 7, 0), new Vector3(2, 2, 2));
        Add<PowerPause>(intro, ("pause", 1f));
        // The receiver sits on the trigger's own object, and Events wraps it into the holder that
        // the EventTrigger fires.
        introTrigger = Add<EventTrigger>(intro, ("events", Events(Add<IntroOverReceiver>(intro))));

        // A locked edge at the top's front, its pair on the front face, and where each one lets Gruv out
        edge = Add<Edge>(Trigger("Edge", cubeNode, new Vector3(0, 7, 6), new Vector3(14, 2, 2)),
            ("rotationDirection", new Vector2(-1, 0)), ("side", Sides.up), ("locked", true), ("exitNode", Create("Exit", null, new Vector3(0, 7, -6)).transform));
        // This box spans y 5 to 7 and z 6 to 8, just below the same edge on the front face, and it
        // points back at edge.
        otherEdge = Add<Edge>(Trigger("OtherEdge", cubeNode, new Vector3(0, 6, 7), new Vector3(14, 2, 2)),
            ("rotationDirection", new Vector2(1, 0)), ("side", Sides.front), ("otherEdge", edge), ("exitNode", Create("OtherExit", null, new Vector3(0, 7, 6)).transform));
        // This closes the pair, so each edge refers to the other.
        edge.otherEdge = otherEdge;

        // A red key, and a red lock that unlocks the edge
        key = Add<Key>(Trigger("Key", cubeNode, new Vector3(3, 7, 0), new Vector3(1, 2, 1)), ("color", Colors.red));
        GameObject lockObject = Trigger("Lock", cubeNode, new Vector3(-3, 7, 0), new Vector3(1, 2, 1));
        // The lock's event runs UnlockEdgeReceiver, which calls Unlock on edge.
        lockTrigger = Add<LockTrigger>(lockObject, ("color", Colors.red), ("events", Events(Add<UnlockEdgeReceiver>(lockObject, ("edge", edge)))));

        // A wall in the front face that rises out of it while the front is up
        wall = Add<MoveWall>(Create("Wall", nodes[4], new Vector3(3, -1, 0)), ("side", Sides.front), ("onSidePosition", new Vector3(3, 1, 0)));

        // The credits trigger in the middle of the front face, and the credits that it shows
        credits = Create("Credits");
        GUIText[] wave1 = { Create("Title", credits.transform).AddComponent<GUIText>() };
        GUIText[] wave2 = { Create("Thanks", credits.transform).AddComponent<GUIText>() };
        GUITexture fadeUp = credits.AddComponent<GUITexture>();
        fadeUp.color = new Color(1, 1, 1, 1);
        Add<Credits>(credits, ("fadeUp", fadeUp), ("wave1", wave1), ("wave2", wave2));
        // The trigger sits at local (0,0,7), the centre of the front face, and gets a bare
        // EventHolder with no receivers set through Events.
        Add<EnterCredits>(Trigger("CreditsTrigger", cubeNode, new Vector3(0, 0, 7), new Vector3(2, 2, 2)), ("credits", credits), ("events", new EventHolder()));
    }

    /// <summary>
    /// Objects start inactive so that AddComponent does not wake behaviours before Set fills their
    /// fields; Build activates them later.
    /// </summary>
    private GameObject Create(string name, Transform parent = null, Vector3 localPosition = default) {
        GameObject gameObject = new GameObject(name);
        gameObject.SetActive(false);
        // The parent is set before the local position, so the position is taken relative to the
        // parent; the parent setter keeps the world position, which the next line replaces anyway.
        gameObject.transform.parent = parent;
        gameObject.transform.localPosition = localPosition;
        made.Add(gameObject);
        return gameObject;
    }

    /// <summary>
    /// This makes a trigger box centred on the object; size is its full width on each local axis.
    /// </summary>
    private GameObject Trigger(string name, Transform parent, Vector3 localPosition, Vector3 size) {
        GameObject gameObject = Create(name, parent, localPosition);
        BoxCollider box = gameObject.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = size;
        return gameObject;
    }

    /// <summary>
    /// Sets the new holder's events field to a fresh list of the receivers; with no arguments the
    /// list is empty.
    /// </summary>
    public static EventHolder Events(params EventReceiver[] receivers) {
        return Set(new EventHolder(), ("events", new List<EventReceiver>(receivers)));
    }

    /// <summary>
    /// The object comes from Create and is still inactive, so the fields are set before the
    /// behaviour's Awake.
    /// </summary>
    private static T Add<T>(GameObject gameObject, params (string, object)[] fields) where T : MonoBehaviour, new() {
        return Set(gameObject.AddComponent<T>(), fields);
    }

    /// <summary>
    /// Looks up each name on the runtime type, private fields included, and sets the fields in the
    /// given order. A wrong name makes GetField return null and SetValue throw, and a private field
    /// declared only on a base class is not found. It also works on plain objects such as
    /// SideHolder and EventHolder.
    /// </summary>
    public static T Set<T>(T target, params (string field, object value)[] fields) {
        foreach ((string field, object value) in fields) {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }
        return target;
    }
}
