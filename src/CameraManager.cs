using System.Collections;
using UnityEngine;

/// <summary>
/// CameraManager class - handles all camera stuff, mainly implementing shake and animation
/// </summary>
public class CameraManager : MonoBehaviour
{
	/// <summary>
	/// Dummy GameObject used for camera animation
	/// </summary>
	private GameObject m_CameraAnimDummyObj;

	/// <summary>
	/// Camera animation should run infinitely?
	/// </summary>
	private bool m_CameraAnimIsInfinite;

    /// <summary>
    /// Are we shaking?
    /// </summary>
    private bool m_Shaking;

    /// <summary>
    /// Intensity, frequency, etc all used for a bit of shake action.
    /// </summary>
    private float          m_ShakeIntensity,
                           m_ShakeFrequency,
                           m_ShakeStart,
                           m_ShakeDurationFadeIn,
                           m_ShakeDurationFullIntensity,
                           m_ShakeDurationFadeOut;

    /// <summary>
    /// Local backups of the position and rotation, used while shaking.
    /// </summary>
    private Vector3        m_ShakePosition;
    private Quaternion     m_ShakeRotation;
    
	/// <summary>
	/// used for camera animation
	/// </summary>
	public class CameraAnimParams
	{
		/// <summary>
		/// repeat the animation infinitely?
		/// </summary>
		public bool infinite = true;

		/// <summary>
		/// the camera animation clip
		/// </summary>
		public AnimationClip animClip;
    }

    /// <summary>
    /// Awake()
    /// </summary>
    public void Awake()
    {
    }

    /// <summary>
    /// OnDestroy()
    /// </summary>
    public void OnDestroy()
    {
        if (null != m_CameraAnimDummyObj)
        {
            DestroyObject(m_CameraAnimDummyObj);
        }
    }

    /// <summary>
    /// Start()
    /// </summary>
    public void Start()
    {
        Animation comp = animation;

        if (null != comp && comp.playAutomatically && null != comp.clip)
        {
            // stop the camera anim
            comp.playAutomatically = false;
            if (comp.isPlaying)
            {
                comp.Stop();
            }

            // move the camera as if it was playing
            CameraManager.CameraAnimParams CAP = new CameraManager.CameraAnimParams();
            CAP.infinite = true; CAP.animClip = comp.clip;
            OnPlayCameraAnim(ref CAP);
        }
    }

    /// <summary>
    /// OnEnable()
    /// </summary>
    public void OnEnable()
	{		
		Messenger<CameraAnimParams>.AddListener(gameObject, "PlayCameraAnim", OnPlayCameraAnim);
		Messenger<bool>.AddListener(gameObject, "IsCameraAnimInProgress", OnIsCameraAnimInProgress);
        Messenger<float, float, float, float, float>.AddListener(gameObject, "CameraShake", OnCameraShake);
    }

	/// <summary>
	/// OnDisable()
	/// </summary>
	public void OnDisable()
	{
		Messenger<CameraAnimParams>.RemoveListener(gameObject, "PlayCameraAnim", OnPlayCameraAnim);
		Messenger<bool>.RemoveListener(gameObject, "IsCameraAnimInProgress", OnIsCameraAnimInProgress);
        Messenger<float, float, float, float, float>.RemoveListener(gameObject, "CameraShake", OnCameraShake);
    }

    public void OnCameraShake(ref float intensity, ref float frequency, ref float fadein, ref float full, ref float fadeout)
    {
        DoShake(intensity, frequency, fadein, full, fadeout);
    }

    public void DoShake(float intensity, float frequency, float fadein, float full, float fadeout)
    {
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
                transform.rotation = new Quaternion(m_ShakeRotation.x + UnityEngine.Random.Range(-shakeRotInten, shakeRotInten),
                                                          m_ShakeRotation.y + UnityEngine.Random.Range(-shakeRotInten, shakeRotInten),
                                                          m_ShakeRotation.z + UnityEngine.Random.Range(-shakeRotInten, shakeRotInten),
                                                          m_ShakeRotation.w + UnityEngine.Random.Range(-shakeRotInten, shakeRotInten));
            }
            else
            {
                transform.position = m_ShakePosition;
                transform.rotation = m_ShakeRotation;
                m_Shaking = false;
            }
        }
    }

    /// <summary>
    /// Play the camera animation
    /// </summary>
    /// <param name="p"></param>
    private void OnPlayCameraAnim(ref CameraAnimParams p)
	{
		m_CameraAnimIsInfinite = p.infinite;
		
		// If we already have a dummy, first stop the current one
		if (null != m_CameraAnimDummyObj)
		{
			EndCameraAnim();
			StopCoroutine("MonitorCameraAnim");
		}
		if (null != p.animClip)
		{
			// Create a dummy GameObject for the camera animation
			m_CameraAnimDummyObj = new GameObject("CameraAnimDummy");
			
			// assign animation component and play the animation
			Animation animComp = m_CameraAnimDummyObj.AddComponent<Animation>();
			animComp.AddClip(p.animClip, p.animClip.name);
			animComp.Play(p.animClip.name);
			animComp.Sample();
			
			// update the camera transform and start the camera animation monitor coroutine
			UpdateCameraPositionFromAnimation(m_CameraAnimDummyObj.transform);
			StartCoroutine("MonitorCameraAnim");
		}
	}
	
	/// <summary>
	/// Update the camera animation
	/// </summary>
	private IEnumerator MonitorCameraAnim()
	{
		Animation             animComp      = m_CameraAnimDummyObj.GetComponent<Animation>();
		UnityEngine.Transform      animTransform = m_CameraAnimDummyObj.transform;
		while (null != m_CameraAnimDummyObj)
		{
			// If the animation is not infinite and has ended, end the camera animation
			if (!m_CameraAnimIsInfinite && !animComp.isPlaying)
			{
				EndCameraAnim();
				break;
			}
			
			UpdateCameraPositionFromAnimation(animTransform);
			
			yield return null;
		}
	}
	
	private void UpdateCameraPositionFromAnimation(UnityEngine.Transform animTransform)
	{
        transform.position = m_ShakePosition = animTransform.position;
		transform.rotation = m_ShakeRotation = animTransform.rotation;
    }
	
	/// <summary>
	/// Ends the camera animation immediately
	/// </summary>
	private void EndCameraAnim()
	{
		// destory the animation dummy object and set it to null
		if (null != m_CameraAnimDummyObj)
		{
			DestroyObject(m_CameraAnimDummyObj);
			m_CameraAnimDummyObj = null;
		}
	}

    /// <summary>
    /// OnIsCameraAnimInProgress()
    /// </summary>
    /// <param name="inProgress"></param>
    private void OnIsCameraAnimInProgress(ref bool inProgress)
    {
        inProgress = (null != m_CameraAnimDummyObj);
    }
}
