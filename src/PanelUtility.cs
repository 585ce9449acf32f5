/*
 * Base MonoBehaviour for panels driven by a UIPanel: it tracks whether the panel is shown and
 * brings it in or dismisses it on request. Awake hooks the panel's four transitions, so bring-in
 * starts set m_IsVisible true and dismiss starts set it false. OnToggle, BringIn, Dismiss and
 * DismissIfVisible read or drive that flag. OnEnable starts a coroutine that polls a named input
 * button once per frame and calls OnToggle when the button is pressed.
 */
using UnityEngine;
using System.Collections;

public class PanelUtility : MonoBehaviour 
{
	/// <summary>
	/// Passed to Input.GetButtonDown; a null or empty name means no hotkey coroutine is started.
	/// </summary>
	public string m_HotkeyAxisName;

	// Member Variables
	protected bool     m_IsVisible;
    protected UIPanel m_MyUIPanel;

	// Awake
	public virtual void Awake()
	{
        m_MyUIPanel = GetComponent<UIPanel>();
        // Without a UIPanel no transitions are hooked, m_IsVisible stays false and the show and
        // hide calls below do nothing.
        if ( null != m_MyUIPanel )
        {
            EZTransition kTransition;

            kTransition = m_MyUIPanel.GetTransition( UIPanelManager.SHOW_MODE.BringInForward );
            if ( kTransition != null )
            {
                kTransition.AddTransitionStartDelegate( OnBringInStart );
                kTransition.AddTransitionEndDelegate( OnBringInEnd );
            }

            kTransition = m_MyUIPanel.GetTransition( UIPanelManager.SHOW_MODE.BringInBack );
            if ( kTransition != null )
            {
                kTransition.AddTransitionStartDelegate( OnBringInStart );
                kTransition.AddTransitionEndDelegate( OnBringInEnd );
            }

            kTransition = m_MyUIPanel.GetTransition( UIPanelManager.SHOW_MODE.DismissForward );
            if ( kTransition != null )
            {
                kTransition.AddTransitionStartDelegate( OnDismissStart );
                kTransition.AddTransitionEndDelegate( OnDismissEnd );
            }

            kTransition = m_MyUIPanel.GetTransition( UIPanelManager.SHOW_MODE.DismissBack );
            if ( kTransition != null )
            {
                kTransition.AddTransitionStartDelegate( OnDismissStart );
                kTransition.AddTransitionEndDelegate( OnDismissEnd );
            }
        }
	}

	// OnEnable
	public virtual void OnEnable()
	{
		if (m_HotkeyAxisName != null && m_HotkeyAxisName.Length > 0)
		{
			// Started only when a hotkey name is set; the loop itself checks the name again on
			// every frame.
			StartCoroutine("CheckHotkey");
		}
	}

	// OnDisable
	public virtual void OnDisable()
	{
	}
	
	public virtual void Start() {}

	public bool GetIsVisible()
	{
		return m_IsVisible;
	}

	// CheckHotkey
	protected IEnumerator CheckHotkey()
	{
		// Checking the name each frame lets the loop end once m_HotkeyAxisName is cleared.
		while (m_HotkeyAxisName != null && m_HotkeyAxisName.Length > 0)
		{
			if (Input.GetButtonDown(m_HotkeyAxisName))
			{
				OnToggle();
			}

			// Yielding null resumes on the next frame, so the button is checked once per frame.
			yield return null;
		}
	}

	// Toggle
	public virtual void OnToggle()
	{
		if ( null != m_MyUIPanel )
		{
			// The direction is chosen from the flag, so toggling during a dismiss animation brings
			// the panel back in.
			if ( m_IsVisible )
			{
				m_MyUIPanel.Dismiss();
			}
			else
			{
				m_MyUIPanel.BringIn();
			}
		}
	}

	// OnBringInStart
	public virtual void OnBringInStart(EZTransition EZTFinished)
	{
		m_IsVisible = true;
	}

	public virtual void OnBringInEnd(EZTransition EZTFinished)
	{

	}

	// OnDismissStart
	public virtual void OnDismissStart(EZTransition EZTFinished)
	{
		m_IsVisible = false;
	}

	public virtual void OnDismissEnd(EZTransition EZTFinished)
	{

	}

	// BringIn
	public virtual void BringIn()
	{
		if ( null != m_MyUIPanel )
		{
			m_MyUIPanel.BringIn( );
		}
	}

	// Dismiss
	public virtual void Dismiss()
	{
		if ( null != m_MyUIPanel )
		{
			m_MyUIPanel.Dismiss( );
		}
	}

	// DismissIfVisible
	public virtual void DismissIfVisible()
	{
		// Avoids calling Dismiss on a panel that is already hidden or already dismissing.
		if (m_IsVisible)
		{
			Dismiss();
		}
	}
}
