/*
 * Broadcasts its five shake settings as "BGShake" each time the object is enabled, in the
 * listener's order: intensity, frequency, fade in, full, fade out.
 */
using UnityEngine;

public class BGShake : MonoBehaviour
{
    public float Intensity = 0.08f,
                 Frequency = 0.04f,
                 DurationFadeIn = 0.1f,
                 DurationFullIntensity = 0.2f,
                 DurationFadeOut = 0.1f;

    public void OnEnable()
    {
        Messenger<float, float, float, float, float>.BroadcastToAllListeners("BGShake", ref Intensity, ref Frequency, ref DurationFadeIn, ref DurationFullIntensity, ref DurationFadeOut);
    }
}
