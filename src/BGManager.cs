/*
 * Shakes this object's transform around a saved rest pose when a "BGShake" message arrives, then
 * puts the pose back. DoShake stores the settings in the shared m_Shake fields and starts
 * ShakeRoutine once. The coroutine calls UpdateShake every m_ShakeFrequency seconds. UpdateShake
 * turns elapsed time into a fade-in, hold and fade-out intensity, and clears m_Shaking at the end
 * so the coroutine stops.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BGManager : MonoBehaviour
{
    private bool m_Shaking;
    private float m_ShakeIntensity,
                  m_ShakeFrequency,
                  m_ShakeStart,
                  m_ShakeDurationFadeIn,
                  m_ShakeDurationFullIntensity,
                  m_ShakeDurationFadeOut;
    private Vector3 m_ShakePosition;
    private Quaternion m_ShakeRotation;

    public void OnEnable()
    {
        Messenger<float, float, float, float, float>.AddListener(gameObject, "BGShake", OnBGShake);
    }

    public void OnDisable()
    {
        Messenger<float, float, float, float, float>.RemoveListener(gameObject, "BGShake", OnBGShake);
    }

    public void OnBGShake(ref float intensity, ref float frequency, ref float fadein, ref float full, ref float fadeout)
    {
        DoShake(intensity, frequency, fadein, full, fadeout);
    }

    public void DoShake(float intensity, float frequency, float fadein, float full, float fadeout)
    {
        // A weaker request is dropped while a shake runs; an equal or stronger one overwrites
        // every setting and restarts the timing from now.
        if (m_Shaking && intensity < m_ShakeIntensity)
        {
            //We're in the middle of a more intense shake.  Leave that alone.
            return;
        }

        m_ShakeIntensity = intensity;
        m_ShakeDurationFadeIn = fadein;
        m_ShakeDurationFullIntensity = full;
        m_ShakeDurationFadeOut = fadeout;
        m_ShakeFrequency = frequency;
        m_ShakeStart = Time.time;

        // Only the first request saves the rest pose and starts the coroutine; a replacing request
        // reuses both, so the pose from before any shake is the one restored.
        if (!m_Shaking)
        {
            m_Shaking = true;
            m_ShakePosition = transform.position;
            m_ShakeRotation = transform.rotation;
            StartCoroutine(ShakeRoutine());
        }
    }

    IEnumerator ShakeRoutine()
    {
        while (true)
        {
            UpdateShake();

            if (!m_Shaking)
            {
                //We've just finished shaking this frame.  Break out before we wait..
                break;
            }

            // The wait is read fresh on each pass, so a replacing shake's frequency applies from
            // the next step.
            yield return new WaitForSeconds(m_ShakeFrequency);
        }
    }

    private void UpdateShake()
    {
        //See if we're in the process of shaking.
        if (m_Shaking)
        {
            bool end = false;
            float intensity = 0f;
            //Determines how far into the durations we are.
            float timeDif = Time.time - m_ShakeStart;

            //We determine intensity based on whether we're in the fade in, middle, or fade out.
            if (timeDif < m_ShakeDurationFadeIn)
            {
                intensity = (timeDif / m_ShakeDurationFadeIn) * m_ShakeIntensity;
            }
            else if (timeDif < m_ShakeDurationFadeIn + m_ShakeDurationFullIntensity)
            {
                intensity = m_ShakeIntensity;
            }
            else if (timeDif < m_ShakeDurationFadeIn + m_ShakeDurationFullIntensity + m_ShakeDurationFadeOut)
            {
                // With BGShake's defaults (0.08 intensity, 0.1 fade in, 0.2 full, 0.1 fade out),
                // timeDif 0.05 gives 0.04, timeDif 0.2 gives 0.08, timeDif 0.35 gives (1 - 0.05 /
                // 0.1) * 0.08 = 0.04, and 0.4 or later ends the shake.
                intensity = (1f - ((timeDif - (m_ShakeDurationFadeIn + m_ShakeDurationFullIntensity)) / m_ShakeDurationFadeOut)) * m_ShakeIntensity;
            }
            else
            {
                end = true;
            }

            //Are we shaking this frame?
            if (!end)
            {
                //Updates the position and rotation.
                float shakeRotInten = 0.2f * intensity;

                transform.position = m_ShakePosition + (UnityEngine.Random.insideUnitSphere * intensity);
                // Rotation jitter is a fifth of the position jitter and is added to each raw
                // quaternion component; at 0.08 intensity each component moves by up to 0.016.
                transform.rotation = new Quaternion(m_ShakeRotation.x + UnityEngine.Random.Range(-shakeRotInten, shakeRotInten),
                                                          m_ShakeRotation.y + UnityEngine.Random.Range(-shakeRotInten, shakeRotInten),
                                                          m_ShakeRotation.z + UnityEngine.Random.Range(-shakeRotInten, shakeRotInten),
                                                          m_ShakeRotation.w + UnityEngine.Random.Range(-shakeRotInten, shakeRotInten));
            }
            else
            {
                // Restoring the saved pose before clearing m_Shaking leaves the object where it
                // was when the shake began.
                transform.position = m_ShakePosition;
                transform.rotation = m_ShakeRotation;
                m_Shaking = false;
            }
        }
    }
}
