/*
 * Shows the epic war mark count and the pending chronoshift bonus, hiding both labels until
 * chronoshift is unlocked, and tells WeaponList when the panel opens or closes. The labels refresh
 * on Start, on bring-in and on ReceivedEpicWarMark. Ascend refreshes them and then dismisses the
 * panel.
 */
using UnityEngine;

public class WeaponPanelDefinition : PanelUtility
{
    public SpriteText       WarMarks;
    public SpriteText       AscensionBonus;

    public override void OnEnable()
    {
        base.OnEnable();
        
        Messenger.AddListener(gameObject, "ReceivedEpicWarMark", OnUpdateWeaponsPanel);
        Messenger.AddListener(gameObject, "Ascend", OnAscend);
            
    }

    public override void OnDisable()
    {
        base.OnDisable();
        
        Messenger.RemoveListener(gameObject, "ReceivedEpicWarMark", OnUpdateWeaponsPanel);
        Messenger.RemoveListener(gameObject, "Ascend", OnAscend);
    }

    public override void Start()
    {
        base.Start();
        OnUpdateWeaponsPanel();
    }

    public override void OnBringInStart(EZTransition EZTFinished)
    {
        base.OnBringInStart(EZTFinished);
        OnUpdateWeaponsPanel();
        // Relies on WeaponList.Start having set Instance; marks the menu open and refreshes the
        // weapon rows and the new-weapon icon.
        WeaponList.Instance.MenuOpened(true);
    }
	
	public override void OnDismissEnd(EZTransition EZTFinished)
	{
		base.OnDismissEnd(EZTFinished);
		// Runs at the end of the dismiss transition, so the menu counts as open until the panel
		// has fully left.
		WeaponList.Instance.MenuOpened(false);
	}

    public void OnUpdateWeaponsPanel()
    {
        if (WarMarks != null)
        {
            if (PlayerStateManager.Current.ChronoshiftUnlocked)
            {
                WarMarks.Text = PlayerStateManager.Current.EpicWarMarks.ToString();
                WarMarks.gameObject.SetActive(true);
            }
            else
            {
                WarMarks.gameObject.SetActive(false);
            }
        }
        if (AscensionBonus != null)
        {
            if (PlayerStateManager.Current.ChronoshiftUnlocked)
            {
                // Shows the session's pending epic war marks as the bonus for chronoshifting now.
                AscensionBonus.Text = "Chronoshift for +" + PlayerStateManager.Current.SessionStats.PendingEpicWarMarks.ToString();
                AscensionBonus.gameObject.SetActive(true);
            }
            else
            {
                AscensionBonus.gameObject.SetActive(false);
            }
        }
    }

    private void OnAscend()
    {
        OnUpdateWeaponsPanel();
        m_MyUIPanel.Dismiss();
    }
}
