/*
 * Gives a visible response to the cascade's named callbacks. Each OnEventPriority method sets one
 * texture to hotColor and starts a transition. Update then blends every texture back toward the
 * colour it had at Start over transitionTime seconds, and ends the transition when the timer
 * reaches that limit.
 */
using UnityEngine;

/* An example of a eventmanager module which relies solely on the methods contained within the KeyCascades component scripts, and is not dependent on
 * the Unity UI engine to handle the events, only its ability to contain callbacks.
 */
public class demoKeyCascadeEventManager : MonoBehaviour {
    public Color hotColor;
    public float transitionTime = 1.0f;
    public GUITexture texture1;
    public GUITexture texture2;
    public GUITexture texture3;
    /// <summary>
    /// One timer serves all three textures, so a press during a transition does not restart it and
    /// the new flash fades in the remaining time.
    /// </summary>
    private float currentTransitionTime = 0.0f;
    private bool transitioning = false;

    /// <summary>
    /// Captured in Start as the resting colours each fade returns to.
    /// </summary>
    private Color originalColor1;
    private Color originalColor2;
    private Color originalColor3;
    
    void Start()
    {
        if (null != texture1) originalColor1 = texture1.color;
        if (null != texture2) originalColor2 = texture2.color;
        if (null != texture3) originalColor3 = texture3.color;
    }

    void Update()
    {
        if (transitioning)
        {
            currentTransitionTime += Time.deltaTime;
            // Clamping lets the timer reach transitionTime exactly, which the equality check below
            // depends on.
            currentTransitionTime = Mathf.Clamp(currentTransitionTime, 0.0f, transitionTime);
            // Lerps from the current colour, not from hotColor, with a rising fraction, so the
            // fade starts slowly; with transitionTime 1 and 0.5 s frames, the first frame covers
            // half the gap and the second lands exactly on the original.
            if (null != texture1 && texture1.color != originalColor1) texture1.color = Color.Lerp(texture1.color, originalColor1, currentTransitionTime / transitionTime);
            if (null != texture2 && texture2.color != originalColor2) texture2.color = Color.Lerp(texture2.color, originalColor2, currentTransitionTime / transitionTime);
            if (null != texture3 && texture3.color != originalColor3) texture3.color = Color.Lerp(texture3.color, originalColor3, currentTransitionTime / transitionTime);

            // Only true on the frame the clamp pins the timer, after which the next press starts
            // from zero.
            if (currentTransitionTime == transitionTime)
            {
                currentTransitionTime = 0.0f;
                transitioning = false;
            }
        }
    }

    // Priority 1, the first event to be handled
    public void OnEventPriority1()
    {
        Debug.Log("Event with Priority 1 processed. Whut.");
        if (null != texture1)
        {
            texture1.color = hotColor;
            transitioning = true;
        }
    }

    // Priority 2, multiple events are able to utilize the same method, indeed.
    public void OnEventPriority2()
    {
        Debug.Log("Event with Priority 2 processed. Holla!");
        if (null != texture2)
        {
            texture2.color = hotColor;
            transitioning = true;
        }
    }

    // Priority 3, even more indeed.
    public void OnEventPriority3()
    {
        Debug.Log("Event with Priority 3 processed. Yay.");
        if (null != texture3)
        {
            texture3.color = hotColor;
            transitioning = true;
        }
    }
}
