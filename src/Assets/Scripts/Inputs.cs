/*
 * Collects keyboard and axis input into static handlers that other scripts read. Each frame
 * Inputs.Update resets every handler and then feeds it each bound key or axis in turn. A handler
 * therefore merges several bindings: axes add and clamp, and buttons combine their key states.
 */
using UnityEngine;

public class ButtonHandler {
    public bool press { get; private set; }
    public bool hold { get; private set; }
    public bool release { get; private set; }

    /// <summary>
    /// Must run before the frame's Update calls, because those only ever set flags.
    /// </summary>
    public void NextFrame() {
        press = false;
        hold = false;
        release = false;
    }

    public void Update(KeyCode key) {
        bool keyDown = Input.GetKeyDown(key);
        bool keyHeld = Input.GetKey(key);
        bool keyUp = Input.GetKeyUp(key);

        // press is set only if no key fed earlier this frame was held; once true, it stays true
        // for the frame.
        if (keyDown) {
            if (!hold) {
                press = true;
            } else {
                if (hold && press) {
                    press = true;
                }
            }
        }
        // Likewise, release is set only when no key fed earlier this frame was held.
        if (keyUp && !hold) {
            release = true;
        }

        // hold is the OR of every key fed so far this frame, and it is what the checks above see
        // for later keys.
        hold |= keyHeld;

    }
}

public class AxisHandler {
    public float output { get; private set; }

    public void NewFrame() {
        output = 0;
    }

    public void Update(string axis) {
        float v = Input.GetAxis(axis);

        // Adding then clamping merges bindings: with W and Up both held the result is 1, then 1 +
        // 1 clamped back to 1.
        output = Mathf.Clamp(output + v, -1, 1);
    }

    public void Update(KeyCode positive, KeyCode negative) {
        float v = 0;

        v += Input.GetKey(positive) ? 1 : 0;
        v += Input.GetKey(negative) ? -1 : 0;

        // Opposite keys cancel: Up held gives 1, then S held adds -1 for 0.
        output = Mathf.Clamp(output + v, -1, 1);
    }
}


public class Inputs : MonoBehaviour {
	public static AxisHandler horizontal;
	public static AxisHandler vertical;

	public static ButtonHandler rotation0;
	public static ButtonHandler rotation1;
	public static ButtonHandler rotation2;
	public static ButtonHandler rotation3;
	public static ButtonHandler rotation4;
	public static ButtonHandler rotation5;

	public static ButtonHandler rotationLeft;
	public static ButtonHandler rotationRight;
	public static ButtonHandler rotationUp;
	public static ButtonHandler rotationDown;

    public static ButtonHandler quitButton;
    public static ButtonHandler use;

	public static Inputs instance { get; private set; }

	/// <summary>
	/// The handlers are created here, so other scripts can read them only after an Inputs component
	/// has been enabled.
	/// </summary>
	private void OnEnable() {
		if (instance == null) {
			instance = this;
		}

		horizontal = new AxisHandler();
		vertical = new AxisHandler();
		rotation0 = new ButtonHandler();
		rotation1 = new ButtonHandler();
		rotation2 = new ButtonHandler();
		rotation3 = new ButtonHandler();
		rotation4 = new ButtonHandler();
		rotation5 = new ButtonHandler();
		rotationLeft = new ButtonHandler();
		rotationRight = new ButtonHandler();
		rotationUp = new ButtonHandler();
		rotationDown = new ButtonHandler();
        quitButton = new ButtonHandler();
        use = new ButtonHandler();
	}

	private void OnDisable() {
		if (instance == this) {
			instance = null;
		}
	}

	// Update is called once per frame
	private void Update () {
		horizontal.NewFrame();
		vertical.NewFrame();

		vertical.Update(KeyCode.UpArrow, KeyCode.DownArrow);
		vertical.Update(KeyCode.W, KeyCode.S);
		// Arrow keys, WASD and the Vertical axis all feed the same handler.
		vertical.Update("Vertical");

		horizontal.Update(KeyCode.RightArrow, KeyCode.LeftArrow);
		horizontal.Update(KeyCode.D, KeyCode.A);
		horizontal.Update("Horizontal");


        use.NextFrame();
        use.Update(KeyCode.Keypad0);
        use.Update(KeyCode.Space);
        use.Update(KeyCode.Return);


        quitButton.NextFrame();
        quitButton.Update(KeyCode.Escape);

        rotationLeft.NextFrame();
        rotationDown.NextFrame();
        rotationRight.NextFrame();
        rotationUp.NextFrame();

        rotationLeft.Update(KeyCode.Keypad4);
        rotationDown.Update(KeyCode.Keypad2);
        rotationRight.Update(KeyCode.Keypad6);
        rotationUp.Update(KeyCode.Keypad8);

        rotation0.NextFrame();
        rotation1.NextFrame();
        rotation2.NextFrame();
        rotation3.NextFrame();
        rotation4.NextFrame();
        rotation5.NextFrame();

        rotation0.Update(KeyCode.Alpha1);
        rotation1.Update(KeyCode.Alpha2);
        rotation2.Update(KeyCode.Alpha3);
        rotation3.Update(KeyCode.Alpha4);
        rotation4.Update(KeyCode.Alpha5);
        rotation5.Update(KeyCode.Alpha6);
    }
}
