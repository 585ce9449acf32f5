/*
 * Tracks achievement progress and applies rewards. CheckAchievements runs at start, on a repeating
 * timer and on each PlayerStateChange message. For each achievement not yet owned, it reads the
 * stat chosen by type and scope, and it stores the reading and tries to unlock only when that
 * reading has changed. An unlock announces itself and rebuilds all reward modifiers from scratch,
 * and progress is reported to the social service as a percentage. Rows in the scrolling list are
 * built lazily and refreshed only while the menu is open.
 */
using UnityEngine;
using System;
using IntXLib;

public class AchievementList : MonoBehaviour
{
    public float m_CheckInterval = 5;
    
	public AchievementDef[] m_Achievements;
	
    public UIScrollList m_ScrollList;
    public AchievementItem m_ItemTemplate;
    
    [HideInInspector]
    public bool IsMenuOpen;
    
	/// <summary>
	/// Set in Start; AchievementsPanel reaches the list through this field, so it stays null until
	/// this component has started.
	/// </summary>
	public static AchievementList Instance;
	
	// Use this for initialization
	void Start ()
	{
	    Instance = this;
	    if (null != m_ScrollList) m_ScrollList.ClearList(true);
	    
	    CheckAchievements();
	    ApplyAllAchievements();
        // The first repeat comes one interval after the immediate check above; with the default of
        // 5, checks run every five seconds.
        InvokeRepeating("CheckAchievements", m_CheckInterval, m_CheckInterval);
	}
	
	public void OnEnable()
    {
        Messenger.AddListener(gameObject, "PlayerStateChange", OnPlayerStateChange);
    }

    public void OnDisable()
    {
        Messenger.RemoveListener(gameObject, "PlayerStateChange", OnPlayerStateChange);
    }
    
    void RefreshUI()
    {
        if (null == m_ScrollList || null == m_ItemTemplate) return;
        // While the menu is closed, nothing is built or updated; MenuOpened(true) catches
        // everything up at once.
        if (!IsMenuOpen) return;
        
        bool hasListChanged = false;
        for (int i = 0; i < m_Achievements.Length; i++)
        {
            var achiev = m_Achievements[i];
            
            // A row is created once per achievement, on the first refresh with the menu open, and
            // reused after that.
            if (null == achiev.UI)
            {
                achiev.UI = (AchievementItem)Instantiate(m_ItemTemplate);
                
                if (null != achiev.UI)
                {
                    // The batch opens only when the first new row appears, so refreshes that add
                    // nothing skip EndBatch and the upward rescan.
                    if (!hasListChanged)
                    {
                        m_ScrollList.BeginBatch();
                        hasListChanged = true;
                    }
                    
                    var container = achiev.UI.gameObject.GetComponent<UIListItemContainer>();
                    // A container is added when the template lacks one, so the scroll list can
                    // hold the row.
                    if (null == container)
                    {
                        container = achiev.UI.gameObject.AddComponent<UIListItemContainer>();
                    }
                    
                    achiev.InitUI();
                    // Scanning after InitUI lets the container pick up the icon that InitUI
                    // parented under the row.
                    container.ScanChildren();
                    
                    m_ScrollList.AddItem(achiev.UI.gameObject);
                }
            }
            achiev.RefreshUI();
        }
        
        if (hasListChanged)
        {
            m_ScrollList.EndBatch();
            Utilities.ScanChildrenUpward(m_ScrollList.transform);
        }
    }
    
    void CheckAchievements()
    {
        for (int i = 0; i < m_Achievements.Length; i++)
        {
            var achiev = m_Achievements[i];
            // Owned achievements are skipped, so their ProgressValue keeps its last reading.
            if (PlayerStateManager.Current.HasAchievement(achiev.ID)) continue;

            IntXLib.DecimalX? currentValue = null;
            switch (achiev.Type)
            {
                case AchievementDef.AchievementType.CLICK:
                    double clicks;
                    // Any scope other than exactly AllTime reads the session counters.
                    if (achiev.Scope == AchievementDef.AchievementScope.AllTime)
                    {
                        clicks = PlayerStateManager.Current.AllTimeStats.Clicks;
                    }
                    else
                    {
                        clicks = PlayerStateManager.Current.SessionStats.Clicks;
                    }
                    
                    currentValue = clicks;
                    break;
                case AchievementDef.AchievementType.DPS:
                    // DPS, GOLD and LEVEL ignore scope: they read the current DPS, the current
                    // gold and the all-time highest level.
                    currentValue = Attack.Instance.DPS;
                    break;
                case AchievementDef.AchievementType.GOLD:
                    currentValue = PlayerStateManager.Current.Gold;
                    break;
                case AchievementDef.AchievementType.GOLD_GAINED:
                    DecimalX goldgained;
                    if (achiev.Scope == AchievementDef.AchievementScope.AllTime)
                    {
                        goldgained = PlayerStateManager.Current.AllTimeStats.GoldGained;
                    }
                    else
                    {
                        goldgained = PlayerStateManager.Current.SessionStats.GoldGained;
                    }
                    
                    currentValue = goldgained;
                    break;
                case AchievementDef.AchievementType.GOLD_SPENT:
                    DecimalX goldspent;
                    if (achiev.Scope == AchievementDef.AchievementScope.AllTime)
                    {
                        goldspent = PlayerStateManager.Current.AllTimeStats.GoldSpent;
                    }
                    else
                    {
                        goldspent = PlayerStateManager.Current.SessionStats.GoldSpent;
                    }
                    
                    currentValue = goldspent;
                    break;
                case AchievementDef.AchievementType.LEVEL:
                    currentValue = PlayerStateManager.Current.AllTimeStats.MaxLevel;
                    break;
                case AchievementDef.AchievementType.KILL:
                    double kills;
                    if (achiev.Scope == AchievementDef.AchievementScope.AllTime)
                    {
                        kills = PlayerStateManager.Current.AllTimeStats.Kills;
                    }
                    else
                    {
                        kills = PlayerStateManager.Current.SessionStats.Kills;
                    }
                    
                    currentValue = kills;
                    break;
                case AchievementDef.AchievementType.KILL_BOSS:
                    double bosskills;
                    if (achiev.Scope == AchievementDef.AchievementScope.AllTime)
                    {
                        bosskills = PlayerStateManager.Current.AllTimeStats.BossKills;
                    }
                    else
                    {
                        bosskills = PlayerStateManager.Current.SessionStats.BossKills;
                    }
                    
                    currentValue = bosskills;
                    break;
                case AchievementDef.AchievementType.WEAPON:
                    int weaponsPurchased;
                    if (achiev.Scope == AchievementDef.AchievementScope.AllTime)
                    {
                        weaponsPurchased = PlayerStateManager.Current.AllTimeStats.WeaponLevelsPurchased;
                    }
                    else
                    {
                        weaponsPurchased = PlayerStateManager.Current.SessionStats.WeaponLevelsPurchased;
                    }
                    
                    currentValue = weaponsPurchased;
                    break;
                case AchievementDef.AchievementType.UPGRADE:
                    int upgradesPurchased;
                    if (achiev.Scope == AchievementDef.AchievementScope.AllTime)
                    {
                        upgradesPurchased = PlayerStateManager.Current.AllTimeStats.UpgradesPurchased;
                    }
                    else
                    {
                        upgradesPurchased = PlayerStateManager.Current.SessionStats.UpgradesPurchased;
                    }
                    
                    currentValue = upgradesPurchased;
                    break;
                // These types yield no reading, which leaves currentValue null, so they are never
                // unlocked here.
                case AchievementDef.AchievementType.BOSS:
                    break;
                case AchievementDef.AchievementType.ASCENSION:
                    break;
            }
            
            if (currentValue != null)
            {
                // An unchanged reading is ignored, so progress is reported only when the stat
                // moves, e.g. when kills go from 40 to 41.
                if (!achiev.ProgressValue.HasValue || currentValue.Value != achiev.ProgressValue.Value)
                {
                    achiev.ProgressValue = currentValue;
                    UnlockAchievement(achiev);
                }
            }
        }
        
        // Runs even when nothing changed, so an open menu's counters and disabled states stay
        // current.
        RefreshUI();
    }
    
    void UnlockAchievement(AchievementDef achiev)
    {
        if (!PlayerStateManager.Current.HasAchievement(achiev.ID))
        {
            double progress = 0;
            // Example: with a target of 100, a reading of 100 unlocks and reports 100, while a
            // reading of 25 reports 25 without unlocking.
            if (achiev.Unlockable)
            {
                PlayerStateManager.Current.UnlockAchievement(achiev.ID);
                progress = 1;
                
                // Display dialog
                if (null != UIHelper.Instance)
                {
                    var rewardText = achiev.GetRewardText();
                    if (!string.IsNullOrEmpty(rewardText))
                    {
                        UIHelper.Instance.Announce("Achievement:\n" + achiev.Name + "\n(" + rewardText + ")");
                    }
                    else
                    {
                        UIHelper.Instance.Announce("Achievement:\n" + achiev.Name);
                    }
                }
                
                // Rebuilds every modifier instead of adding just this reward, which keeps the
                // totals consistent with the set of owned achievements.
                ApplyAllAchievements();
            }
            else
            {
                progress = achiev.Progress;
            }
            
            // Zero progress is not sent, so achievements with no headway make no social call.
            if (progress > 0 && null != SocialInterface.Instance)
            {
                SocialInterface.Instance.ReportAchievementProgress(achiev.ID.ToString(), progress * 100);
            }
        }
    }
    
    public void ApplyAllAchievements()
    {
        // Reset also zeroes the starting click damage held in the player state, and owned rewards
        // then add it back.
        AchievementModifiers.Reset();
        for (int i = 0; i < m_Achievements.Length; i++)
        {
            var achiev = m_Achievements[i];
            if (PlayerStateManager.Current.HasAchievement(achiev.ID))
            {
                achiev.Apply();
            }
        }
        // Lets listeners recompute damage from the new modifiers.
        Messenger.BroadcastToAllListeners("UpdateDPS");
    }
    
    public void OnPlayerStateChange()
    {
        // Reapplies even when nothing unlocked, so the modifiers follow the owned achievements of
        // the changed state.
        CheckAchievements();
        ApplyAllAchievements();
    }
    
    public void MenuOpened(bool opened)
    {
        // Rows are therefore first built when the menu opens, not at start.
        IsMenuOpen = opened;
        RefreshUI();
    }
}
