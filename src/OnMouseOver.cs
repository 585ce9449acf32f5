/*
 * Every frame, raycasts the pointer against this object's collider and, per the chosen mode, fires
 * on enter, on exit or on each frame the pointer is over it. Firing calls a named method on
 * another script, with an optional delay, and can play a sound at a random pitch. Checks can be
 * suppressed for a while after enable, or while the pointer is over the UI.
 */
using UnityEngine;
 
 
 
[RequireComponent(typeof(Collider))]
public class OnMouseOver : MonoBehaviour 
{
	// -- Public Types -- //
	public enum WhenToFire {
		ON_ENTER,
		ON_EXIT,
		EVERY_FRAME
	}
	
	// -- Inspector -- //
	public WhenToFire m_WhenToFire = WhenToFire.ON_ENTER;
	public bool m_BlockedByUI = false;
	/// <summary>
	/// The delay is measured in real time from OnEnable, so time scale does not affect it.
	/// </summary>
	public float m_DelayMouseOverCheck = 0f;
	
	public string m_MethodToInvoke = string.Empty;
	public MonoBehaviour m_ScriptWithMethodToInvoke = null;
	public float m_InvokeDelay = 0f;

	public AudioSource m_SoundOnOver = null;
	public float m_SoundPitchMin = 1.0f;
	public float m_SoundPitchMax = 1.0f;
	
	// -- Private -- //
	protected bool m_MouseWasOver = false;
	protected float m_StartTime = 0f;
	
	// -- MonoBehaviours -- //
	void OnEnable()
	{
		if(m_DelayMouseOverCheck > 0f) 
			m_StartTime = Time.realtimeSinceStartup; 
	}

	void Start() {
		m_SoundOnOver = Utilities.GetAudioSourceInScene(m_SoundOnOver);
	}

	void Update()
	{
		if(m_DelayMouseOverCheck > 0f && Time.realtimeSinceStartup - m_StartTime < m_DelayMouseOverCheck)
			return;
		
		bool isMouseOver = IsMouseOver();
		bool fireFunction = false;
		
		if(m_WhenToFire == WhenToFire.ON_ENTER) {
			// ON_ENTER fires only on the first frame the pointer is over the object, and ON_EXIT
			// only on the first frame after it leaves.
			fireFunction = isMouseOver && !m_MouseWasOver;
		}
		else if(m_WhenToFire == WhenToFire.ON_EXIT) {
			fireFunction = !isMouseOver && m_MouseWasOver;
		}
		else if(m_WhenToFire == WhenToFire.EVERY_FRAME)
		{
			fireFunction = isMouseOver;
		}
		
		// Updated on every frame that passes the delay check, whether or not anything fires.
		// Frames during the startup delay keep the old state.
		m_MouseWasOver = isMouseOver;
		
		if(fireFunction)
		{
			if(null != m_ScriptWithMethodToInvoke && !string.IsNullOrEmpty(m_MethodToInvoke)) {
				// Calls the method by name after m_InvokeDelay seconds. Both the script and the
				// name must be set.
				m_ScriptWithMethodToInvoke.Invoke(m_MethodToInvoke, m_InvokeDelay);
			}
			if(null != m_SoundOnOver && null != m_SoundOnOver.clip) {
				// Pitch is picked between min and max, so the defaults of 1.0 give normal pitch.
				m_SoundOnOver.audio.pitch = Random.Range(m_SoundPitchMin, m_SoundPitchMax);
				m_SoundOnOver.PlayOneShot(m_SoundOnOver.clip, AudioListener.volume);
			}
		}
	}
	
	// -- Logic -- //  
	bool IsMouseOver()
	{
		if(m_BlockedByUI && null != UIManager.instance && UIManager.instance.DidAnyPointerHitUI())
			return false;
			
		// With multi-touch on and at least one touch, any touch over the collider counts.
		// Otherwise the mouse position is used.
		if(Input.multiTouchEnabled && Input.touchCount > 0) 
		  {
			for(int i = 0; i < Input.touchCount; i++) 
			{
				if(IsMouseOver(Input.touches[i].position))
					return true;
			}
			
			return false;
		} 
		else
		{
			return IsMouseOver(Input.mousePosition);
		}
	}	
	
	bool IsMouseOver(Vector3 mousePosition)
	{
		Ray ray = Camera.main.ScreenPointToRay(mousePosition);
		RaycastHit raycastHit;
		
		// Only this object's collider is tested, so other colliders in the way never block the
		// hit.
		return this.collider.Raycast(ray, out raycastHit, Mathf.Infinity);
	}
}
