/*
 * Runs a timed credits sequence: after 3 seconds a background texture fades in over fadeUpCredits
 * seconds, then two groups of text appear. For 5 seconds the first group eases toward black; after
 * that it fades out quickly while the second group eases toward black and the quit button becomes
 * active.
 */
using UnityEngine;

public class Credits : MonoBehaviour {

    public bool startCreditsBool = false;
    private float timer = 0.0f;

    public GUITexture fadeUp;
    public GUIText[] wave1;
    public GUIText[] wave2;

    private bool fadedUp;
    private float fadeRate = 0.3f;

    private float fadeUpTimer;
    public float fadeUpCredits = 0.5f;

    private float delayTimer;

    private Color backgroundColor;

    // Use this for initialization
    void Start ()
    {
	    startCreditsBool = true;
        backgroundColor = fadeUp.color;
        Color tempColor = backgroundColor;
        // The background starts fully transparent but keeps its color, whose alpha is raised again
        // during the fade.
        tempColor.a = 0;
        fadeUp.color = tempColor;
        foreach (GUIText txt in wave1) txt.gameObject.SetActive(false);
        foreach (GUIText txt in wave2) txt.gameObject.SetActive(false);
    }
	
	// Update is called once per frame
	void Update ()
    {
        delayTimer += Time.deltaTime;
        if (delayTimer >= 3.0f)
        {
            if (!fadedUp)
            {
                fadeUpTimer += Time.deltaTime;
                // Alpha rises linearly: with fadeUpCredits 0.5 it is 0.4 after 0.2 s.
                float alpha = Mathf.Clamp01(fadeUpTimer / fadeUpCredits);
                Color tempColor = backgroundColor;
                tempColor.a = alpha;
                fadeUp.color = tempColor;

				if (fadeUpTimer >= fadeUpCredits) {
					fadedUp = true;
					foreach (GUIText txt in wave1) txt.gameObject.SetActive(true);
					foreach (GUIText txt in wave2) txt.gameObject.SetActive(true);
				}
            }
            else
            {
                if (startCreditsBool == true)
                {
                    timer += Time.deltaTime;

                    if (timer <= 5.0f)
                    {
                        foreach (GUIText txt in wave1)
                        {
                            // Lerping by fadeRate * deltaTime moves a fixed fraction of the
                            // remaining distance each frame, so the color approaches black
                            // gradually; at 60 fps that is about 0.5 percent per frame.
                            txt.color = Color.Lerp(txt.color, Color.black, fadeRate * Time.deltaTime);
                        }
                    }
                    else
                    {
                        foreach (GUIText txt in wave1)
                        {
                            // Once alpha drops under 0.1 the text is set fully clear instead of
                            // being lerped further.
                            if (txt.color.a >= 0.1f)
                            {
                                txt.color = Color.Lerp(txt.color, Color.clear, fadeRate * 10.0f * Time.deltaTime);
                            }
                            else
                            {
                                txt.color = Color.clear;
                            }
                        }
                        foreach (GUIText txt in wave2)
                        {
                            txt.color = Color.Lerp(txt.color, Color.black, fadeRate * Time.deltaTime);
                        }

						// Quitting is only possible in this last phase.
						if (Inputs.quitButton.press) {
							Application.Quit();
						}
                    }
                }
            }
        }
    }

    void StartCredits()
    {
        startCreditsBool = true;
    }
}
