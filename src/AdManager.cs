/*
 * Loads a smart banner ad at the configured position and tags the request for child-directed
 * treatment. When the banner first loads, the listed UI objects are shifted once by the ad's pixel
 * height.
 */
using UnityEngine;
using GoogleMobileAds.Api;

public class AdManager : MonoBehaviour {

	public string m_AndroidAdUnitID;
	public string m_IosAdUnitID;
	public bool m_ChildDirectedTreatment;
	public AdPosition m_Position;
    public GameObject [] m_ObjectsToAdjust;
    public bool m_ShowAdBarInEditor;
	
	public int m_AdHeight = 50;
	public int m_AdHeightTablet = 90;
	
	private bool m_Adjusted = false;
	
	// Use this for initialization
	void Start () {
		LoadBanner(m_AndroidAdUnitID);
	}
	
	private void LoadBanner(string adUnitID) {
		var banner = new BannerView(adUnitID, AdSize.SmartBanner, m_Position);
        var request = new AdRequest.Builder().TagForChildDirectedTreatment(m_ChildDirectedTreatment).Build();

        banner.AdLoaded += OnAdLoaded;
        
        banner.LoadAd(request);
	}
	
	private void OnAdLoaded(object sender, System.EventArgs args) {
		AdjustUI();
	}
	
	private void AdjustUI()
	{	
		// The flag keeps the objects where the first shift put them when later AdLoaded events
		// arrive.
		if (m_Adjusted) return;
		
		int adHeight = PlatformExtraInfo.IsTablet() ? m_AdHeightTablet : m_AdHeight;
	    // Tablets use 90 pixels and phones 50 by default; a top banner negates the offset, e.g.
	    // -50 on a phone.
	    int adDirection = m_Position == GoogleMobileAds.Api.AdPosition.Top ? -adHeight : adHeight;
	        
	    foreach (GameObject obj in m_ObjectsToAdjust)
		{
	        Utilities.MoveByPixels(obj.transform, 0, adDirection, 0);
		}
		
		m_Adjusted = true;
	}
}
