/*
 * In Awake, removes this object, either by deleting or disabling it, when the current platform is
 * in the list. With inversion, it removes the object when the platform is not listed. The
 * standalone-client flag counts as a match on its own. A null list leaves the object untouched.
 */
using UnityEngine;


/// <summary>
/// This script is attached to objects that need to be configured on a 
/// Per platform basis without any specific programming kind of determinism.
/// 
/// To set up, you make a prefab on your object and it has one or more PlatformExcluders on it
/// each exclude or include based on what platforms you want included or excluded.
/// </summary>


public class PlatformExcluder : MonoBehaviour 
{
	// The interface for our platform based operations on an object
	public PlatformExtraInfo.Platform[] m_ExcludeFromPlatforms;
	public bool m_ExcludeAllStandaloneClients = false;
	public bool m_InvertExclusion = false;
	public bool m_DisableInsteadofDelete = false;
	public bool m_OverrideIfAdmin = false;

    public bool m_ObeyTestModeOverride = true;
	
	private PlatformExtraInfo.Platform m_Current;
	
	public void Awake() 
	{
		if (m_ExcludeFromPlatforms != null)
		{
            m_Current = PlatformExtraInfo.GetPlatform(m_ObeyTestModeOverride);
			
			// Inverted, the list acts as an include list: the object stays only on matching
			// platforms.
			if (m_InvertExclusion) Include ();
			else Exclude();
		}
	}
	
	private void Exclude() 
	{
		if ( DoesPlatformMatch() ) RemoveObject ();
	}
	private void Include()
	{
		if ( !DoesPlatformMatch() ) RemoveObject();
	}
	
	private bool DoesPlatformMatch() 
	{
		// The standalone flag matches before the list is checked, so it applies even when the list
		// is empty.
		if (m_ExcludeAllStandaloneClients && PlatformExtraInfo.IsStandaloneClient()) return true;
		int size = m_ExcludeFromPlatforms.Length;
		for (int i = 0; i < size; ++i)
		{
			if ( m_ExcludeFromPlatforms[i] == m_Current ) return true;
		}
		return false;
	}
	
	private void RemoveObject()
	{
		if (m_DisableInsteadofDelete)
		{
			gameObject.SetActive(false);
		}
		else	
		{
			Destroy(gameObject);
		}
	}
}
