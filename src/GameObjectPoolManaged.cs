/*
 * Goes on each pooled instance and saves and restores the state that pooling would otherwise lose.
 * Awake records which child renderers start enabled and turns off trail and particle autodestruct,
 * so pooled effects are not destroyed. OnPoolDestroy runs on return: it hides trails, rewinds
 * animations and restores the recorded renderer states. PoolAwake runs on reuse: it clears
 * particles, restarts auto-play animations and turns trails back on once their old points have
 * faded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
 
 
 
public class GameObjectPoolManaged : MonoBehaviour
{
 	/// <summary>
 	/// Time of the last OnPoolDestroy. PoolAwake uses it to see how long trails have been hidden.
 	/// </summary>
 	protected float _poolDisableTime = 0f;
	/// <summary>
	/// How many times this instance has gone back to its pool, so a delayed destroy can tell that
	/// the use it was meant for has ended.
	/// </summary>
	public int Returns = 0;
	protected TrailRenderer[] _trails;
	protected ParticleEmitter[] _emitters;
	protected Animation[] _animations;
	protected Renderer[] _renderers_enabled;
	protected Renderer[] _renderers_disabled;

	void Awake()
	{
		_trails = GetComponentsInChildren<TrailRenderer>();
		_emitters = GetComponentsInChildren<ParticleEmitter>();
		List<Renderer> rendsEnabled = new List<Renderer>();
		List<Renderer> rendsDisabled = new List<Renderer>();
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		foreach(Renderer rend in renderers)
		{
			// Trails are left out of the renderer lists because OnPoolDestroy and PoolAwake switch
			// them separately.
			if(rend is TrailRenderer)
				continue;
			
			if(rend.enabled)
				rendsEnabled.Add(rend);
			else
				rendsDisabled.Add(rend);
		}
		
		_renderers_enabled = rendsEnabled.ToArray();
		_renderers_disabled = rendsDisabled.ToArray();
		
		foreach(TrailRenderer trail in _trails)
			trail.autodestruct = false;
		
		ParticleAnimator[] animators = GetComponentsInChildren<ParticleAnimator>();
		foreach(ParticleAnimator animator in animators)
			animator.autodestruct = false;
		
		_animations = GetComponentsInChildren<Animation>();
		foreach(Animation anim in _animations)
		{
			if(anim.playAutomatically)
			{	anim.Play();
				anim.Sample();
			}
		}
	}
	
	void PoolAwake()
	{
		float disabledTime = Time.time - _poolDisableTime;
		// Wait to Enable Tails For X-Amount of Time,
		// This is Basically for any TrailRenderer that is disable prior to destruction (which is somtimes recycled)
		// We Mask it here at a cost, when we set tailing renderers to enabled after a period of time if its
		// UnMasked we skip this check.
		float defaultDelay = 0.1f;
		foreach(TrailRenderer trail in _trails)
		{
			// A trail comes back only after its lifetime plus 0.1 s has passed since return.
			// Example: trail.time 0.5 and returned 0.2 s ago gives 0.5 + 0.1 > 0.2, so it is
			// enabled after 0.4 s. Returned 1 s ago, it is enabled at once.
			if(trail.time + defaultDelay > disabledTime)
			{
				StartCoroutine(EnableTrailDelayed(trail, trail.time + defaultDelay - disabledTime));
			}
			else
			{
				trail.enabled = true;
			}
		}

		// clear particles
		foreach(ParticleEmitter emitter in _emitters)
		{
			if(null == emitter)
				continue;
			emitter.ClearParticles();
		}
		
		bool refreshAnimations = false;
		foreach(Animation anim in _animations)
		{
			if(null == anim)
				refreshAnimations = true;
			else if(anim.playAutomatically)
			{	anim.Play();
				anim.Sample();
			}
		}
		// A destroyed Animation child forces the cached list to be rebuilt for the next use.
		if(refreshAnimations)
		{
			Debug.LogWarning("Had Null Animation Component in PoolAwake, Requiring Refresh: "+name);
			_animations = GetComponentsInChildren<Animation>();
		}

	}
	
	void OnPoolDestroy()
	{
		++Returns;
		_poolDisableTime = Time.time;
		
		foreach(TrailRenderer trail in _trails)
		{
			if(null != trail)
				trail.enabled = false;
		}
		
		foreach(Animation a in _animations)
		{
			if(null != a)
			{
				a.Stop();
				a.Rewind();
			}
		}
		
		// Puts every non-trail renderer back to the enabled state recorded in Awake.
		foreach(Renderer r in _renderers_enabled)
		{
			if(null != r)
				r.enabled = true;
		}
		foreach(Renderer r in _renderers_disabled)
		{
			if(null != r)
				r.enabled = false;
		}
	}
	
	IEnumerator EnableTrailDelayed(TrailRenderer trail, float delay)
	{
		trail.enabled = false;
		yield return new WaitForSeconds(delay);
		// Waits one more frame after the delay before the trail is shown.
		yield return null;
		trail.enabled = true;
	}
}
