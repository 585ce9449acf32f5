/*
 * Writes DisplayPrefix followed by Version into this object's SpriteText at Awake, and does
 * nothing if the object has no SpriteText.
 */
using UnityEngine;

public class VersionText : MonoBehaviour {

	public string Version;
	public int AndroidVersionCode;
	
	public string DisplayPrefix;
	
	private SpriteText _versionText;
	
	void Awake() {
		_versionText = gameObject.GetComponent<SpriteText>();
		if (null != _versionText) {
			_versionText.Text = (!string.IsNullOrEmpty(DisplayPrefix) ? DisplayPrefix : "") + Version;
		}
	}
}
