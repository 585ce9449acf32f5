/*
 * A reusable dialog that shows a title and message with either Yes and No or a single Continue
 * button, grows to fit the message, and runs a callback supplied by the caller for the chosen
 * answer. Awake hides the panel and wires each button to a method by name. Display stores the type
 * and callbacks, sets the text, lays out the dialog again and brings it in. Every answer dismisses
 * the panel before its callback runs.
 */
using UnityEngine;

public class YesNoDialog : MonoBehaviour {

	public SpriteText			m_HeaderText;
	public SpriteText			m_MessageText;
	public UIButton				m_YesButton;
	public UIButton				m_NoButton;
	public UIButton				m_ContinueButton;
	public UIButton				m_CloseButton;
	public PackedSprite[]		m_Resizables;
	public PackedSprite[]		m_BottomItems;
	public GameObject			m_DialogContainer;
	
	public float				m_MinHeight = 2.5f;
	public float				m_ButtonPadding = 0.3f;
	
	public enum DialogType { YES_NO, CONTINUE }
	public delegate void ResponseDelegate();
	
	private DialogType			m_Type = DialogType.CONTINUE;
	private UIPanel				m_Panel;
	private ResponseDelegate	m_AcceptCallback;
	private ResponseDelegate	m_DeclineCallback;
	
	// Use this for initialization
	void Awake () 
	{
		// The dialog needs a UIPanel on the same object; it starts dismissed and only Display
		// brings it in.
		m_Panel = gameObject.GetComponent<UIPanel>();
		
		m_Panel.Dismiss();
		
		// init event handlers
		if(null != m_YesButton)
		{
			m_YesButton.scriptWithMethodToInvoke = this;
			// Buttons call methods by string name, so these names must match the private handlers
			// below.
			m_YesButton.methodToInvoke = "OnYes";
		}
		if(null != m_ContinueButton)
		{
			m_ContinueButton.scriptWithMethodToInvoke = this;
			m_ContinueButton.methodToInvoke = "OnContinue";
		}
		if(null != m_NoButton)
		{
			m_NoButton.scriptWithMethodToInvoke = this;
			m_NoButton.methodToInvoke = "OnNo";
		}
		if(null != m_CloseButton)
		{
			m_CloseButton.scriptWithMethodToInvoke = this;
			m_CloseButton.methodToInvoke = "OnClose";
		}
		
		RefreshUI();
	}
	
	public void Display(
		DialogType type,
		string title,
		string message,
		ResponseDelegate acceptCallback = null,
		ResponseDelegate declineCallback = null
	)
	{
		m_Type = type;
		// Callbacks from the previous Display are replaced; a null callback means the answer only
		// closes the dialog.
		m_AcceptCallback = acceptCallback;
		m_DeclineCallback = declineCallback;
		
		if(null != m_HeaderText)
		{
			m_HeaderText.Text = title;
		}
		
		if(null != m_MessageText)
		{
			m_MessageText.Text = message;
		}
		
		RefreshUI();
		m_Panel.BringIn();
	}
	
	private void RefreshUI()
	{
		if(null != m_YesButton)
		{
			m_YesButton.gameObject.SetActive(m_Type == DialogType.YES_NO);
		}
		if(null != m_NoButton)
		{
			m_NoButton.gameObject.SetActive(m_Type == DialogType.YES_NO);
		}
		if(null != m_ContinueButton)
		{
			m_ContinueButton.gameObject.SetActive(m_Type == DialogType.CONTINUE);
		}
		ResizeDialog();
	}
	
	private void ResizeDialog()
	{
		if(null == m_MessageText)
		{
			// Without message text no layout happens and the buttons keep their current positions.
			return;
		}
		
		// Calculate the height of the dialog
		float height = m_MinHeight;
		// Height grows downward from the top, and each button is centred just below what came
		// before. Example: MinHeight 2.5, text 1.0, padding 0.3 and a Continue button 0.6 high
		// give a button y of -(3.8 + 0.3) = -4.1 and a final height of 4.4 + 0.3 = 4.7.
		height += m_MessageText.Size.y;
		if(m_Type == DialogType.CONTINUE)
		{
			if(null != m_ContinueButton)
			{
				height += m_ButtonPadding;
				m_ContinueButton.transform.localPosition = new Vector3(
					m_ContinueButton.transform.localPosition.x,
					-(height + m_ContinueButton.height / 2),
					m_ContinueButton.transform.localPosition.z
				);
				height += m_ContinueButton.height;
			}
		}
		else 
		{
			if(null != m_YesButton)
			{
				height += m_ButtonPadding;
				m_YesButton.transform.localPosition = new Vector3(
					m_YesButton.transform.localPosition.x,
					-(height + m_YesButton.height / 2),
					m_YesButton.transform.localPosition.z
				);
				height += m_YesButton.height;
			}
			if(null != m_NoButton)
			{
				height += m_ButtonPadding;
				m_NoButton.transform.localPosition = new Vector3(
					m_NoButton.transform.localPosition.x,
					-(height + m_NoButton.height / 2),
					m_NoButton.transform.localPosition.z
				);
				height += m_NoButton.height;
			}
		}
		height += m_ButtonPadding;
		
		// Resize the 'Resizable' children
		for(int i = 0; i < m_Resizables.Length; i++)
		{
			float h = m_Resizables[i].height;
			float w = m_Resizables[i].width;
			// This is the quaternion's z component, which is zero when there is no rotation about
			// z. Unrotated sprites have their height stretched, while rotated ones have their
			// width set instead.
			if(m_Resizables[i].transform.rotation.z == 0)
			{
				h = height;
			}
			else
			{
				w = height;
			}
			m_Resizables[i].SetSize( w, h );
		}
		
		for(int i = 0; i < m_BottomItems.Length; i++)
		{
			// Bottom items are pinned to the dialog's lower edge.
			m_BottomItems[i].transform.localPosition = new Vector3(
				m_BottomItems[i].transform.localPosition.x,
				-height,
				m_BottomItems[i].transform.localPosition.z
			);
		}
		
		if(null != m_DialogContainer)
		{
			// Raising the container by half the height keeps the dialog centred on its parent.
			m_DialogContainer.transform.localPosition = new Vector3(
				m_DialogContainer.transform.localPosition.x,
				height / 2,
				m_DialogContainer.transform.localPosition.z
			);
		}
	}
	
	private void OnYes()
	{
		m_Panel.Dismiss();
		if(m_AcceptCallback != null)
		{
			m_AcceptCallback();
		}
	}
	private void OnContinue()
	{
		OnYes();
	}
	private void OnNo()
	{
		m_Panel.Dismiss();
		if(m_DeclineCallback != null)
		{
			m_DeclineCallback();
		}
	}
	private void OnClose()
	{
		// Closing counts as accepting for a Continue dialog and as declining for a Yes/No dialog.
		if(m_Type == DialogType.CONTINUE)
		{
			OnContinue();
		}
		else
		{
			OnNo();
		}
	}
}
