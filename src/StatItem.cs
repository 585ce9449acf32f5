/*
 * Fills one row of the stats list. Refresh picks the value selected by m_Stat from Attack.Instance
 * or the player's session and all-time stats, formats it, and writes it into the row. The label is
 * written only on the first Refresh; the value is rewritten on every call.
 */
using UnityEngine;

public class StatItem : MonoBehaviour {
    public SpriteText m_NameText;
    public SpriteText m_Value;

    [HideInInspector]
    public StatsPanel.Stat m_Stat;

    bool m_NameSet;

    public void Refresh() {
        string name = string.Empty;
        string value = string.Empty;

        switch (m_Stat) {
            case StatsPanel.Stat.DPS:
                name = "Auto Damage";
                value = Attack.Instance.DPS.ToShortString();
                break;
            case StatsPanel.Stat.ClickDamage:
                name = "Attack Damage";
                value = Attack.Instance.ClickDamage.ToShortString();
                break;
            case StatsPanel.Stat.Gold:
                name = "Gold";
                value = PlayerStateManager.Current.Gold.ToShortString();
                break;
            case StatsPanel.Stat.WeaponLevels:
                name = "Total Weapon Levels";
                // N0 adds group separators and no decimals.
                value = PlayerStateManager.Current.SessionStats.WeaponLevelsPurchased.ToString("N0");
                break;
            case StatsPanel.Stat.Clicks:
                name = "Attacks";
                value = PlayerStateManager.Current.AllTimeStats.Clicks.ToString("N0");
                break;
            case StatsPanel.Stat.Kills:
                name = "Dragon Kills";
                value = PlayerStateManager.Current.AllTimeStats.Kills.ToString("N0");
                break;
            case StatsPanel.Stat.BossKills:
                name = "Boss Kills";
                value = PlayerStateManager.Current.AllTimeStats.BossKills.ToString("N0");
                break;
            case StatsPanel.Stat.GoldGained:
                name = "Gold Gained";
                value = PlayerStateManager.Current.AllTimeStats.GoldGained.ToShortString();
                break;
            case StatsPanel.Stat.GoldSpent:
                name = "Gold Spent";
                value = PlayerStateManager.Current.AllTimeStats.GoldSpent.ToShortString();
                break;
            case StatsPanel.Stat.UpgradesPurchased:
                name = "Upgrades Purchased";
                value = PlayerStateManager.Current.AllTimeStats.UpgradesPurchased.ToString("N0");
                break;
            case StatsPanel.Stat.MaxLevel:
                name = "Highest Level Dragon Defeated";
                // Shown as one below the stored maximum, e.g. a stored 51 displays as 50.
                value = (PlayerStateManager.Current.AllTimeStats.MaxLevel - 1).ToString("N0");
                break;
            case StatsPanel.Stat.TimePlayed:
                name = "Time Played";
                // Measured from the stored start to the current UTC time, so time spent outside
                // the game counts too.
                var timeSpan = System.DateTime.UtcNow - PlayerStateManager.Current.AllTimeStats.TimeStarted;
                value = Utilities.TimeSpanToNiceString(timeSpan);
                break;
        }

        // A row's label never changes, so it is written once.
        if (null != m_NameText && !m_NameSet) {
            m_NameText.Text = name;
            m_NameSet = true;
        }

        if (null != m_Value) {
            m_Value.Text = value;
        }
    }
}
