/*
 * Stacks its text items downward, each placed below the previous one's height plus padding. It
 * then sets the background height to the total, but never below m_MinHeight.
 */
using UnityEngine;

public class AutoSizer : MonoBehaviour {
	public PackedSprite m_Background;
	public SpriteText[] m_TextItems;
	public float m_MinHeight = 1f;
	public float m_Padding = 0.2f;
	
	void OnEnable() {
		Resize();
	}
	
	public void Resize() {
		if(null == m_Background || m_TextItems.Length == 0) {
			return;
		}
		
		// iterate over and align spritetext items
		float accum = 0;
		// The first item keeps its position. Example: heights 0.5 and 0.3 with padding 0.2 put the
		// second item at y -0.7 and give a total of 1.2, which is above the minimum of 1, so the
		// background is 1.2 high.
		for(int ii = 0; ii < m_TextItems.Length; ++ii) {
			SpriteText textItem = m_TextItems[ii];
			if(ii > 0) {
				textItem.transform.localPosition = new Vector3(textItem.transform.localPosition.x, -accum, textItem.transform.localPosition.z);
			}
			accum += textItem.Size.y + m_Padding;
		}
		accum = Mathf.Max(accum, m_MinHeight);
		
		// resize background
		m_Background.SetSize(m_Background.width, accum);
		
		Utilities.ScanChildrenUpward(m_Background.transform);
	}
}
